using System;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.ObjectManager
{
	/// <summary>
	/// Where an object goes: its parent object and, per structured view, the folder it is shown in.
	/// </summary>
	internal class ParentInfo : IParentInfo
	{
		private readonly LDictionary<Guid, Guid> _folders = new LDictionary<Guid, Guid>();

		public ParentInfo(Guid objectGuid)
		{
			ObjectGuid = objectGuid;
		}

		public Guid ObjectGuid { get; }

		public Guid GetFolderObjectGuid(Guid structuredViewGuid)
			=> _folders.TryGetValue(structuredViewGuid, out Guid folderGuid) ? folderGuid : Guid.Empty;

		internal System.Collections.Generic.IEnumerable<Guid> FolderObjectGuids => _folders.Values;

		public void SetFolderObjectGuid(Guid structuredViewGuid, Guid folderObjectGuid)
			=> _folders[structuredViewGuid] = folderObjectGuid;
	}
}
