namespace ELREVIA.AssemblyAnalyzer
{
	/// <summary>
	/// Kind of a type found in an analyzed assembly.
	/// </summary>
	public enum FoundType
	{
		Class,
		Struct,
		Interface,
		Enum,
		Delegate
	}
}
