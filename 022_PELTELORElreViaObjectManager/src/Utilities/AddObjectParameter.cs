using System;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ObjectManager.Utilities
{
	/// <summary>
	/// The arguments of one object addition.
	/// </summary>
	internal class AddObjectParameter
	{
		public AddObjectParameter(int nProjectHandle, IParentInfo parentInfo, Guid objectGuid, string? stName, int nIndex, bool bNoChecks)
		{
			ProjectHandle = nProjectHandle;
			ParentInfo = parentInfo;
			ObjectGuid = objectGuid;
			Name = stName;
			Index = nIndex;
			NoChecks = bNoChecks;
		}

		public int ProjectHandle { get; }
		public IParentInfo ParentInfo { get; }
		public Guid ObjectGuid { get; }
		public string? Name { get; }
		public int Index { get; }
		/// <summary>
		/// Set when an object is restored (undo): the guid is kept and no name or parent checks run.
		/// </summary>
		public bool NoChecks { get; }
	}
}
