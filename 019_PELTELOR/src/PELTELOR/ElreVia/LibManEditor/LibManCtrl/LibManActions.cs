/*
 * Holds the undoable steps of the library manager editor. Each action hands the real change to the
 * performer, and Redo returns the ids of the items to select as a long array. The property,
 * parameter and resolution-style actions are swaps: each run stores the values it replaced, so one
 * method serves both Redo and Undo. Add and delete work as a pair with the performer's store of
 * deleted items: an item removed by id can be put back under that id.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LibManEditor.AddManagedLibrary;
using PELTELOR.ElreVia.LibManEditor.Placeholder;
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
        /// <summary>
        /// Starts at -1 and holds the new item's id after the first Redo. Later Redos pass this id,
        /// so the performer restores the kept item instead of creating a new one. Trace: Redo
        /// returns 7, Undo deletes 7 and the performer keeps it, then Redo passes 7 and gets the
        /// same item back as 7.
        /// </summary>
        private long _nItemId = -1;

        internal AddLibraryAction(ILibManUndoRedoPerformer performer, AbstractAddInfo addInfo)
        {
            _performer = performer;
            _addInfo = addInfo;
        }

        public string Description => Strings.UndoAddLibrary;

        public object Redo()
        {
            // Any info that is not an AddPlaceholderInfo must be an AddLibraryInfo, otherwise the
            // cast below throws.
            if (_addInfo is AddPlaceholderInfo placeholder)
                _nItemId = _performer.DoAddPlaceholderLibrary(_nItemId, placeholder.Placeholder, placeholder.DefaultResolution, Guid.Empty, placeholder.Namespace, null);
            else
                _nItemId = _performer.DoAddManagedLibrary(_nItemId, ((AddLibraryInfo)_addInfo).Library, _addInfo.Namespace, null, null, false);
            // The id is wrapped in an array because ExecuteAndRecordAction only takes a long array
            // as the ids to select.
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
            // The result is null when no item has this id; Undo then does nothing.
            _deletedItem = _performer.DoDelete(_nItemId);
            // Nothing is left to select after a removal.
            return new long[0];
        }

        public object Undo()
        {
            if (_deletedItem == null)
                return null;
            // The attributes are read from the kept item before it is added again.
            ExtendedLibManItemAttributes attributes = ExtendedLibManItemAttributes.CreateFromItem(_deletedItem);
            // The original id is passed, so the performer re-adds the very item DoDelete kept. The
            // name, resolution and attribute arguments only matter if no kept item exists under
            // that id.
            long nId = _deletedItem is IPlaceholderLibManItem placeholder
                ? _performer.DoAddPlaceholderLibrary(_nItemId, placeholder.PlaceholderName, placeholder.DefaultResolution,
                    (placeholder as IPlaceholderLibManItem2)?.ResolverGuid ?? Guid.Empty, placeholder.Namespace, attributes)
                : _performer.DoAddManagedLibrary(_nItemId, _deletedItem.Name, _deletedItem.Namespace, attributes, null, false);
            return new[] { nId };
        }

        public bool Merge(IUndoableAction action) => false;
    }

    /// <summary>
    /// Sets the namespace and the extended attributes of an item; undo sets the former ones.
    /// </summary>
    internal class ChangeLibraryPropertiesAction : IUndoableAction
    {
        private readonly ILibManUndoRedoPerformer _performer;
        private readonly long _nItemId;
        private string _stNamespace;
        private ExtendedLibManItemAttributes _attributes;

        internal ChangeLibraryPropertiesAction(ILibManUndoRedoPerformer performer, long nItemId, string stNamespace, ExtendedLibManItemAttributes attributes)
        {
            _performer = performer;
            _nItemId = nItemId;
            _stNamespace = stNamespace;
            _attributes = attributes;
        }

        public string Description => Strings.UndoChangeProperties;

        /// <summary>
        /// Sets the values kept and keeps the ones replaced, for the next call.
        /// </summary>
        private object Swap()
        {
            // The old namespace comes back and is stored for the next call. Example: the item has
            // "A" and the action holds "B". Redo sets "B" and keeps "A"; Undo then sets "A" and
            // keeps "B".
            _stNamespace = _performer.DoChangeNamespace(_nItemId, _stNamespace);
            // The former attributes replace the held ones. If the item is not found they become
            // null.
            _performer.DoChangeExtendedAttributes(_nItemId, _attributes, out _attributes);
            return new[] { _nItemId };
        }

        public object Redo() => Swap();

        public object Undo() => Swap();

        public bool Merge(IUndoableAction action) => false;
    }

    /// <summary>
    /// Changes the placeholder redirections of the library manager; undo sets the former ones.
    /// </summary>
    internal class ChangePlaceholderRedirectionAction : IUndoableAction
    {
        private readonly LibManUndoRedoPerformer _performer;
        private readonly GenericPlaceholderRedirectionModifyingAction _action;
        private Dictionary<string, string> _oldRedirections;

        internal ChangePlaceholderRedirectionAction(LibManUndoRedoPerformer performer, GenericPlaceholderRedirectionModifyingAction action)
        {
            _performer = performer;
            _action = action;
        }

        public string Description => Strings.UndoChangePlaceholders;

        public object Redo()
        {
            // A snapshot of all redirections, taken before the action runs, is kept for Undo.
            _oldRedirections = _performer.DoChangePlaceholderRedirection(_action);
            return new long[0];
        }

        public object Undo()
        {
            // Undo first sets every current redirection to null, which covers any the action
            // added, and then writes back each one from the snapshot.
            _performer.DoChangePlaceholderRedirection((lmo, redirection) =>
            {
                foreach (string stName in redirection.GetRedirectedPlaceholderNames())
                    redirection.SetRedirectedPlaceholderResolution(stName, null);
                foreach (KeyValuePair<string, string> entry in _oldRedirections)
                    redirection.SetRedirectedPlaceholderResolution(entry.Key, entry.Value);
                return true;
            });
            return new long[0];
        }

        public bool Merge(IUndoableAction action) => false;
    }

    /// <summary>
    /// Sets the parameter values of libraries (by library, the expression texts by parameter);
    /// undo sets the former ones.
    /// </summary>
    internal class ChangeLibraryParametersAction : IUndoableAction
    {
        private readonly LibManUndoRedoPerformer _performer;
        private Dictionary<string, Dictionary<string, string>> _values;

        internal ChangeLibraryParametersAction(LibManUndoRedoPerformer performer, Dictionary<string, Dictionary<string, string>> values)
        {
            _performer = performer;
            _values = values;
        }

        public string Description => Strings.UndoChangeParameters;

        private object Swap()
        {
            // The performer returns the previous values of the same libraries, and those become
            // the values for the next swap.
            _values = _performer.DoChangeParameterValues(_values);
            return new long[0];
        }

        public object Redo() => Swap();

        public object Undo() => Swap();

        public bool Merge(IUndoableAction action) => false;
    }
}
