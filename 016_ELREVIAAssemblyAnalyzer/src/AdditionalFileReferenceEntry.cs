namespace ELREVIA.AssemblyAnalyzer
{
	/// <summary>
	/// One AdditionalFileReferences attribute: files (or patterns) relative to the assembly.
	/// </summary>
	public class AdditionalFileReferenceEntry
	{
		public AdditionalFileReferenceEntry(string[] fileReferences, bool optional, bool usePatternMatching)
		{
			FileReferences = fileReferences;
			Optional = optional;
			UsePatternMatching = usePatternMatching;
		}

		public string[] FileReferences { get; }

		public bool Optional { get; }

		public bool UsePatternMatching { get; }
	}
}
