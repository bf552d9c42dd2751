using System;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LibManEditor.AddManagedLibrary;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
    /// <summary>
    /// Adds a library or a placeholder to the library manager; undo removes it again. Redo returns
    /// the id of the item to select.
    /// </summary>
    internal class AddLibraryAction : IUndoableAction
    {
        private readonly ILibManUndoRedoPerformer _performer;
        private readonly AbstractAddInfo _addInfo;
        private long _nItemId = -1;

        internal AddLibraryAction(ILibManUndoRedoPerformer performer, AbstractAddInfo addInfo)
        {
            _performer = performer;
            _addInfo = addInfo;
        }

        public string Description => Strings.UndoAddLibrary;

        public object Redo()
        {
            if (_addInfo is AddPlaceholderInfo placeholder)
                _nItemId = _performer.DoAddPlaceholderLibrary(_nItemId, placeholder.Placeholder, placeholder.DefaultResolution, Guid.Empty, placeholder.Namespace, null);
            else
                _nItemId = _performer.DoAddManagedLibrary(_nItemId, ((AddLibraryInfo)_addInfo).Library, _addInfo.Namespace, null, null, false);
            return new[] { _nItemId };
        }

        public object Undo()
        {
            _performer.DoDelete(_nItemId);
            return null;
        }

        public bool Merge(IUndoableAction action) => false;
    }

    /// <summary>
    /// Removes a top-level library or placeholder; undo adds it again with its id, namespace and
    /// attributes.
    /// </summary>
    internal class DeleteLibraryAction : IUndoableAction
    {
        private readonly ILibManUndoRedoPerformer _performer;
        private readonly long _nItemId;
        private ILibManItem _deletedItem;

        internal DeleteLibraryAction(ILibManUndoRedoPerformer performer, long nItemId)
        {
            _performer = performer;
            _nItemId = nItemId;
        }

        public string Description => Strings.UndoDeleteLibrary;

        public object Redo()
        {
            _deletedItem = _performer.DoDelete(_nItemId);
            return new long[0];
        }

        public object Undo()
        {
            if (_deletedItem == null)
                return null;
            ExtendedLibManItemAttributes attributes = ExtendedLibManItemAttributes.CreateFromItem(_deletedItem);
            long nId = _deletedItem is IPlaceholderLibManItem placeholder
                ? _performer.DoAddPlaceholderLibrary(_nItemId, placeholder.PlaceholderName, placeholder.DefaultResolution,
                    (placeholder as IPlaceholderLibManItem2)?.ResolverGuid ?? Guid.Empty, placeholder.Namespace, attributes)
                : _performer.DoAddManagedLibrary(_nItemId, _deletedItem.Name, _deletedItem.Namespace, attributes, null, false);
            return new[] { nId };
        }

        public bool Merge(IUndoableAction action) => false;
    }
}
