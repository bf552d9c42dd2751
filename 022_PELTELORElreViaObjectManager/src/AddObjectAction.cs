/*
 * Records the addition of one object under a fixed guid as an undoable step. DoRedo adds the
 * stored object with its properties through the object manager and remembers whether it was merged
 * into an existing object. DoUndo either restores that object's original content, or captures the
 * object as currently stored, clones its properties and removes the added subtree, so a later
 * DoRedo re-adds the current state. The object and any merge original are held as SwappedObjects
 * so their memory can be optimized between steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.ObjectManager
{
	internal class AddObjectAction : AbstractMemoryOptimizableUndoableAction
	{
		private readonly ObjectManager _objectMgr;
		private readonly int _nProjectHandle;
		private readonly ParentInfo _parentInfo;
		private readonly Guid _objectGuid;
		private SwappedObject? _obj;
		/// <summary>
		/// Cloned from the pasted object with ISVFoldersProperty entries filtered out; with no
		/// pasted object it stays unset until an undo fills it from the stub.
		/// </summary>
		private IObjectProperty[] _properties;
		private readonly string? _stName;
		private readonly int _nIndex;
		private readonly bool _bNoChecks;
		private Guid _mergeTarget;
		private SwappedObject? _mergeTargetOriginal;
		/// <summary>
		/// Consumed by the first DoRedo and cleared afterwards, so later redos add from _obj and
		/// _properties alone.
		/// </summary>
		private IPastedObject _pastedObject;

		public AddObjectAction(ObjectManager objectMgr, int nProjectHandle, ParentInfo parentInfo, Guid objectGuid, IObject obj, string? stName, int nIndex, bool bNoChecks, IPastedObject pastedObject)
		{
			_objectMgr = objectMgr ?? throw new ArgumentNullException(nameof(objectMgr));
			_nProjectHandle = nProjectHandle;
			_parentInfo = parentInfo ?? throw new ArgumentNullException(nameof(parentInfo));
			_objectGuid = objectGuid;
			SwappedObject.Set(ref _obj, obj);
			_stName = stName;
			_nIndex = nIndex;
			_bNoChecks = bNoChecks;
			_pastedObject = pastedObject;
			if (pastedObject != null)
			{
				_properties = (IObjectProperty[])pastedObject.Properties.Where(p => !(p is ISVFoldersProperty)).ToArray().Clone();
			}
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
				// On a merge, undo returns the merge target's guid; otherwise it returns the
				// removed object's former parent guid.
				return _mergeTarget;
			}

			// Captures the current state before removal: _obj is replaced by the object as now
			// stored, and non-folder properties are cloned, so redo re-adds any edits made since.
			APEnvironment.Engine.EditorManager.SaveAllEditors(true);
			var original = APEnvironment.ObjectMgr.GetObjectToRead(_nProjectHandle, _objectGuid);
			SwappedObject.Set(ref _obj, original.Object!);
			IMetaObjectStub pMetaObjectStub = _objectMgr.GetMetaObjectStub(_nProjectHandle, _objectGuid);
			System.Diagnostics.Debug.Assert(pMetaObjectStub != null);
			var tmpProps = new LList<IObjectProperty>(pMetaObjectStub.Properties.Length);
			foreach (var pProperty in pMetaObjectStub.Properties)
			{
				if (!(pProperty is ISVFoldersProperty))
					tmpProps.Add((IObjectProperty)pProperty.Clone());
			}
			_properties = tmpProps.ToArray();
			// The parent guid is read before removal because the stub is gone afterwards.
			Guid parentGuid = pMetaObjectStub.ParentObjectGuid;
			DoRemoveObjectRecurs(_nProjectHandle, _objectGuid);
			return parentGuid;
		}

		/// <summary>
		/// Depth-first removal of descendants before objectGuid itself; every call passes
		/// _objectGuid as the root guid.
		/// </summary>
		private void DoRemoveObjectRecurs(int nProjectHandle, Guid objectGuid)
		{
			IMetaObjectStub pMetaObjectStub = _objectMgr.GetMetaObjectStub(nProjectHandle, objectGuid);
			System.Diagnostics.Debug.Assert(pMetaObjectStub != null);
			Guid[] pSubObjectGuids = pMetaObjectStub.SubObjectGuids;
			System.Diagnostics.Debug.Assert(pSubObjectGuids != null);
			foreach (Guid subObjectGuid in pSubObjectGuids)
			{
				DoRemoveObjectRecurs(nProjectHandle, subObjectGuid);
			}
			_objectMgr.DoRemoveObject(_nProjectHandle, _objectGuid, nProjectHandle, objectGuid, false, false);
		}

		protected override object DoRedo()
		{
			var parameter = new PELTELOR.ElreVia.ObjectManager.Utilities.AddObjectParameter(_nProjectHandle, _parentInfo, _objectGuid, _stName, _nIndex, _bNoChecks);

			// _mergeTarget and the merge original are overwritten on every redo.
			_objectMgr.DoAddObject(parameter, _obj.GetObject(), _properties, _pastedObject, out _mergeTarget, out IObject original);
			SwappedObject.Set(ref _mergeTargetOriginal, original);
			_pastedObject = null;
			return _objectGuid;
		}

		public override string Description => string.Format(APEnvironment.Engine.ResourceManager.GetString(Typeof.Strings, "AddObjectAction"), _stName);

		protected override bool DoMerge(IUndoableAction action)
			// We don't merge add operations
			=> false;

		/// <summary>
		/// Meaningful after DoRedo; Guid.Empty when the add did not merge.
		/// </summary>
		public Guid MergeTarget
			=> _mergeTarget;

		protected override IEnumerable<SwappedObject> GetSwappedObjects()
		{
			if (_obj != null)
				yield return _obj;
			if (_mergeTargetOriginal != null)
				yield return _mergeTargetOriginal;
		}

		protected override void Dispose(bool disposing)
		{
			Common.DisposeAndReset(ref _obj);
			Common.DisposeAndReset(ref _mergeTargetOriginal);
		}
	}
}
