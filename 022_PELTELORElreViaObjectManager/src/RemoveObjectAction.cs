/*
 * Records removal of an object and all its descendants as one undoable step. The constructor
 * collects the subtree with children before parents and snapshots each object as a clone with
 * cloned properties, parent info, name, index and folder flag. DoRedo removes the entries in that
 * order in two passes through the object manager, the second while all their guids are registered
 * as to be deleted. DoUndo re-adds the entries in reverse order, parents before children. The
 * removed root is always the last entry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.ObjectManager
{
	internal class RemoveObjectAction : AbstractMemoryOptimizableUndoableAction
	{
		private readonly ObjectManager _objectMgr;
		private readonly int _nProjectHandle;
		/// <summary>
		/// Ordered children before parents; the final entry is the removed root.
		/// </summary>
		private RemoveObjectActionEntry[] _entries;
		private readonly bool _bCheckParentRelationships;

		public RemoveObjectAction(ObjectManager objectMgr, int nProjectHandle, Guid objectGuid, bool bCheckParentRelationships)
		{
			_objectMgr = objectMgr ?? throw new ArgumentNullException(nameof(objectMgr));
			_nProjectHandle = nProjectHandle;
			_bCheckParentRelationships = bCheckParentRelationships;
			LList<Guid> objectsToDelete = new LList<Guid>();
			CollectObjectsToDelete(_nProjectHandle, objectGuid, objectsToDelete);
			_entries = new RemoveObjectActionEntry[objectsToDelete.Count];
			for (int i = 0; i < objectsToDelete.Count; i++)
			{
				IMetaObject pObject = _objectMgr.GetObjectToRead(_nProjectHandle, objectsToDelete[i]);
				System.Diagnostics.Debug.Assert(pObject != null);
				// The object and each property are stored as clones rather than the live
				// instances.
				IObject pCloneObj = (IObject)pObject.Object.Clone();
				var pProperties = pObject.Properties;
				System.Diagnostics.Debug.Assert(pProperties != null);
				var pCloneProps = new IObjectProperty[pProperties.Length];
				for (int j = 0; j < pProperties.Length; j++)
				{
					pCloneProps[j] = (IObjectProperty)pProperties[j].Clone();
				}
				IParentInfo parentInfo = objectMgr.CreateParentInfo(_nProjectHandle, objectsToDelete[i]);
				string stName = pObject.Name;
				int nIndex = pObject.Index;
				SwappedObject? obj = null;
				SwappedObject.Set(ref obj, pCloneObj);
				_entries[i] = new RemoveObjectActionEntry(objectsToDelete[i], parentInfo, obj, pCloneProps, stName,
					nIndex, (pCloneObj as IFolderObject) != null);
			}
			System.Diagnostics.Debug.Assert(_entries.Length > 0);
		}

		protected override object DoUndo()
		{
			System.Diagnostics.Debug.Assert(_entries.Length > 0);
			// Reverse order re-adds the root first, so each parent exists before its children; the
			// adds pass true for the no-checks flag.
			for (int i = _entries.Length - 1; i >= 0; i--)
			{
				var p = new PELTELOR.ElreVia.ObjectManager.Utilities.AddObjectParameter(_nProjectHandle,
					_entries[i].ParentInfo, _entries[i].ObjectGuid, _entries[i].Name, _entries[i].Index, true);
				_objectMgr.DoAddObject(p, _entries[i].Object.GetObject()!, _entries[i].Properties, null, out _, out _);
			}
			// Returns the root's guid.
			return _entries[_entries.Length - 1].ObjectGuid;
		}

		protected override object DoRedo()
		{
			System.Diagnostics.Debug.Assert(_entries.Length > 0);

			// Search last entry that won't become Folder after deletion:
			int lastNonFolderIndex = -1;
			// Scans from the end, so the root wins when it is not a folder. For example, with
			// entries [file, folder, rootFolder] the loop yields index 0.
			for (int i = _entries.Length - 1; i >= 0; i--)
			{
				if (!_entries[i].IsFolder)
				{
					lastNonFolderIndex = i;
					break;
				}
			}
			// The first pass passes true as the last argument and the second pass passes false;
			// only the entry at lastNonFolderIndex gets parent-relationship checking, and only
			// when the constructor requested it.
			for (int i = 0; i < _entries.Length; i++)
			{
				_objectMgr.DoRemoveObject(_nProjectHandle, _entries[_entries.Length - 1].ObjectGuid, _nProjectHandle, _entries[i].ObjectGuid, i == lastNonFolderIndex && _bCheckParentRelationships, true);
			}

			// Mark all objects as to be deleted, so UpdateTypeWithObjects() can never fail:
			var tmpDeletedObjects = new LDictionary<Guid, object>();
			foreach (var entry in _entries)
				tmpDeletedObjects[entry.ObjectGuid] = null;
			_objectMgr.SetObjectsToBeDeleted(tmpDeletedObjects);
			try
			{
				for (int i = 0; i < _entries.Length; i++)
				{
					_objectMgr.DoRemoveObject(_nProjectHandle, _entries[_entries.Length - 1].ObjectGuid, _nProjectHandle, _entries[i].ObjectGuid, i == lastNonFolderIndex && _bCheckParentRelationships, false);
				}
			}
			finally
			{
				// Cleared in finally so the to-be-deleted set does not outlive this redo, even if
				// a removal throws.
				_objectMgr.SetObjectsToBeDeleted(null);
			}
			
			// Returns the guid of the root's former parent.
			return _entries[_entries.Length - 1].ParentInfo.ObjectGuid;
		}

		public override string Description
		{
			get
			{
				System.Diagnostics.Debug.Assert(_entries.Length > 0);
				return string.Format(APEnvironment.Engine.ResourceManager.GetString(Typeof.Strings, "RemoveObjectAction"), _entries[_entries.Length - 1].Name);
			}
		}

		protected override bool DoMerge(IUndoableAction action)
			// We don't merge remove operations
			=> false;

		/// <summary>
		/// Post-order walk: children are sorted with IndexComparerForObjectGuids, each child's
		/// subtree is collected, and objectGuid is appended last. For example, root R with children
		/// A and B, where A has child A1, yields A1, A, B, R when A sorts first.
		/// </summary>
		private void CollectObjectsToDelete(int nProjectHandle, Guid objectGuid, LList<Guid> listToFill)
		{
			System.Diagnostics.Debug.Assert(listToFill != null);
			System.Diagnostics.Debug.Assert(_objectMgr.GetMetaObjectStub(nProjectHandle, objectGuid) != null);
			Guid[] ids = Array.ConvertAll(
				_objectMgr.GetProjectStructure(nProjectHandle).FindNode(objectGuid, true).GetNodes(),
				n => n.ObjectGuid);
			System.Diagnostics.Debug.Assert(ids != null);
			Array.Sort(ids, new IndexComparerForObjectGuids(_objectMgr, _nProjectHandle, true));
			foreach (var guid in ids)
			{
				CollectObjectsToDelete(nProjectHandle, guid, listToFill);
			}
			listToFill.Add(objectGuid);
		}

		protected override IEnumerable<SwappedObject> GetSwappedObjects()
		{
			if (_entries != null)
			{
				foreach (var entry in _entries)
				{
					foreach (var o in entry.GetSwappedObjects())
						yield return o;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			// After the first call _entries is null, so a repeated Dispose returns immediately.
			if (_entries == null)
				return;
			foreach (var entry in _entries)
				entry.Dispose();
			_entries = null;
		}
	}
}
