namespace ELREVIA.AssemblyAnalyzer
{
	public class ClassInfo : BaseTypeWithMembersInfo
	{
		public ClassInfo(string fullName, AssemblyInfo assemblyInfo) : base(fullName, assemblyInfo)
		{
		}

		public override FoundType Type => FoundType.Class;

		/// <summary>Name given by the SystemInterface attribute, or null.</summary>
		public string SystemInterface { get; set; }
	}
}
