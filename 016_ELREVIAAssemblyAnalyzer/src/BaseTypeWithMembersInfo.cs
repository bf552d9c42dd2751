using System.Collections.Generic;

namespace ELREVIA.AssemblyAnalyzer
{
	/// <summary>
	/// A type whose public members make up its checksum.
	/// </summary>
	public abstract class BaseTypeWithMembersInfo : TypeInfo
	{
		private readonly List<string> _members = new List<string>();
		private readonly HashSet<string> _memberSet = new HashSet<string>();

		protected BaseTypeWithMembersInfo(string fullName, AssemblyInfo assemblyInfo) : base(fullName, assemblyInfo)
		{
		}

		/// <summary>Member strings in the order they were found; inherited ones are added once.</summary>
		public IList<string> Members => _members;

		public void AddMember(string member)
		{
			if (_memberSet.Add(member))
				_members.Add(member);
		}
	}
}
