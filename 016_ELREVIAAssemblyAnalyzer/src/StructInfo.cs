/*
 * Struct data, whose deduplicated member list comes from BaseTypeWithMembersInfo.
 */
namespace ELREVIA.AssemblyAnalyzer
{
	public class StructInfo : BaseTypeWithMembersInfo
	{
		public StructInfo(string fullName, AssemblyInfo assemblyInfo) : base(fullName, assemblyInfo)
		{
		}

		public override FoundType Type => FoundType.Struct;
	}
}
