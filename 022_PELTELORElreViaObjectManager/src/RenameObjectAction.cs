/*
 * Records renaming an object as an undoable step that switches between the name read from the
 * object's stub at construction and the new name. It implements IUndoableAction directly and holds
 * no swappable state.
 */
using System;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ObjectManager
{
	internal class RenameObjectAction : IUndoableAction
	{
		private readonly ObjectManager _objectMgr;
		private readonly int _nProjectHandle;
		private readonly Guid _objectGuid;
		/// <summary>
		/// Captured when the action is built, so the action must be created before the rename is
		/// applied.
		/// </summary>
		private readonly string _stOldName;
		private readonly string _stNewName;

		public RenameObjectAction(ObjectManager objectMgr, int nProjectHandle, Guid objectGuid, string stNewName)
		{
			_objectMgr = objectMgr ?? throw new ArgumentNullException(nameof(objectMgr));
			_nProjectHandle = nProjectHandle;
			_objectGuid = objectGuid;
			_stNewName = stNewName;
			IMetaObjectStub pMetaObjectStub = _objectMgr.GetMetaObjectStub(_nProjectHandle, _objectGuid);
			System.Diagnostics.Debug.Assert(pMetaObjectStub != null);
			_stOldName = pMetaObjectStub.Name;
		}

		public object Undo()
		{
			// Undo and Redo both return the renamed object's guid.
			_objectMgr.DoRenameObject(_nProjectHandle, _objectGuid, _stOldName);
			return _objectGuid;
		}

		public object Redo()
		{
			_objectMgr.DoRenameObject(_nProjectHandle, _objectGuid, _stNewName);
			return _objectGuid;
		}

		public string Description
			=> string.Format(APEnvironment.Engine.ResourceManager.GetString(Typeof.Strings, "RenameObjectAction"), _stOldName, _stNewName);

		public bool Merge(IUndoableAction action)
			=> false;
	}
}
