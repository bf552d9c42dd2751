/*
 * Keeps what Undo needs to put one removed object back: its guid, parent info, name, index, folder
 * flag, properties and possibly its swapped object. The entry owns that swapped object until
 * Dispose hands it to Common.DisposeAndReset.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ObjectManager
{
	/// <summary>
	/// One removed object as RemoveObjectAction keeps it for Undo.
	/// </summary>
	internal sealed class RemoveObjectActionEntry : IDisposable
	{
		private SwappedObject? _obj;

		public RemoveObjectActionEntry(Guid objectGuid, IParentInfo parentInfo, SwappedObject? obj, IObjectProperty[] properties, string stName, int nIndex, bool bIsFolder)
		{
			ObjectGuid = objectGuid;
			ParentInfo = parentInfo;
			_obj = obj;
			Properties = properties;
			Name = stName;
			Index = nIndex;
			IsFolder = bIsFolder;
		}

		public Guid ObjectGuid { get; }
		public IParentInfo ParentInfo { get; }
		public SwappedObject? Object => _obj;
		public IObjectProperty[] Properties { get; }
		public string Name { get; }
		public int Index { get; }
		public bool IsFolder { get; }

		/// <summary>
		/// Yields nothing when no swapped object was given, else that one object.
		/// </summary>
		public IEnumerable<SwappedObject> GetSwappedObjects()
		{
			if (_obj != null)
				yield return _obj;
		}

		public void Dispose() => Common.DisposeAndReset(ref _obj);
	}
}
