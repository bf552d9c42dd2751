using System.Collections.Generic;

namespace ELREVIA.AssemblyAnalyzer
{
	public class InterfaceInfo : BaseTypeWithMembersInfo
	{
		public InterfaceInfo(string fullName, AssemblyInfo assemblyInfo) : base(fullName, assemblyInfo)
		{
		}

		public override FoundType Type => FoundType.Interface;

		/// <summary>Directly implemented interfaces without assembly qualification, for the checksum.</summary>
		public List<string> InterfaceRefNamesForChecksum { get; set; } = new List<string>();
	}
}
