namespace ELREVIA.AssemblyAnalyzer
{
	public class DelegateInfo : TypeInfo
	{
		public DelegateInfo(string fullName, AssemblyInfo assemblyInfo) : base(fullName, assemblyInfo)
		{
		}

		public override FoundType Type => FoundType.Delegate;

		/// <summary>Member string of the Invoke method, or null when it has none.</summary>
		public string Method { get; set; }
	}
}
