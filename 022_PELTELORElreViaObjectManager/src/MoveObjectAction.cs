/*
 * Records moving an object to a new parent and index as an undoable step. The constructor reads
 * the object's current parent and index from its stub, so the action must be created before the
 * move happens. DoRedo moves the object to the new position and keeps any merge target with its
 * original content. DoUndo either restores that merge target's content or moves the object back to
 * its old parent and index.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.ObjectManager
{
	internal class MoveObjectAction : AbstractMemoryOptimizableUndoableAction
	{
		private readonly ObjectManager _objectMgr;
		private readonly int _nProjectHandle;
		private readonly Guid _objectGuid;
		private readonly Guid _oldParentObjectGuid;
		private readonly Guid _newParentObjectGuid;
		private readonly int _nOldIndex;
		private readonly int _nNewIndex;
		/// <summary>
		/// Non-empty when the last redo merged the moved object into an existing one.
		/// </summary>
		private Guid _mergeTarget;
		/// <summary>
		/// The only swapped object this action holds; the moved object itself is never stored.
		/// </summary>
		private SwappedObject? _mergeTargetOriginal;

		public MoveObjectAction(ObjectManager objectMgr, int nProjectHandle, Guid objectGuid, Guid newParentObjectGuid, int nNewIndex)
		{
			_objectMgr = objectMgr ?? throw new ArgumentNullException(nameof(objectMgr));
			_nProjectHandle = nProjectHandle;
			_objectGuid = objectGuid;
			_newParentObjectGuid = newParentObjectGuid;
			_nNewIndex = nNewIndex;
			IMetaObjectStub pStub = _objectMgr.GetMetaObjectStub(_nProjectHandle, _objectGuid);
			System.Diagnostics.Debug.Assert(pStub != null);
			_oldParentObjectGuid = pStub.ParentObjectGuid;
			_nOldIndex = pStub.Index;
		}

		protected override IEnumerable<SwappedObject> GetSwappedObjects()
		{
			if (_mergeTargetOriginal != null)
				yield return _mergeTargetOriginal;
		}

		protected override object DoUndo()
		{
			if (_mergeTarget != Guid.Empty)
			{
				System.Diagnostics.Debug.Assert(_mergeTargetOriginal != null);
				IMetaObject? pObject = null;
				try
				{
					APEnvironment.Engine.EditorManager.SaveAllEditors(true);
					pObject = _objectMgr.GetObjectToModify(_nProjectHandle, _mergeTarget);
					System.Diagnostics.Debug.Assert(pObject != null);
					((MetaObject)pObject).ReplaceObject(_mergeTargetOriginal.GetObject()!);
					_mergeTargetOriginal = null;
				}
				finally
				{
					if (pObject != null)
						_objectMgr.DoSetObject(pObject, true, -1, null);
				}
			}
			else
			{
				// The merge outputs of the move back are discarded.
				_objectMgr.DoMoveObject(_nProjectHandle, _objectGuid, _oldParentObjectGuid, _nOldIndex, false, false, out Guid mergeTarget, out IObject? original);
			}
			return _objectGuid;
		}

		protected override object DoRedo()
		{
			// Set disposes any previously stored original before keeping the new one.
			_objectMgr.DoMoveObject(_nProjectHandle, _objectGuid, _newParentObjectGuid, _nNewIndex, false, false, out _mergeTarget, out IObject? original);
			SwappedObject.Set(ref _mergeTargetOriginal, original);
			return _objectGuid;
		}

		public override string Description
		{
			get
			{
				// The name is read from the live stub each time, so the text reflects the object's
				// current name.
				IMetaObjectStub pMetaObjectStub = _objectMgr.GetMetaObjectStub(_nProjectHandle, _objectGuid);
				System.Diagnostics.Debug.Assert(pMetaObjectStub != null);
				return string.Format(APEnvironment.Engine.ResourceManager.GetString(Typeof.Strings, "MoveObjectAction"), pMetaObjectStub.Name);
			}
		}

		protected override bool DoMerge(IUndoableAction action)
			// We don't merge move operations
			=> false;

		protected override void Dispose(bool disposing)
			=> Common.DisposeAndReset(ref _mergeTargetOriginal);
	}
}
