/*
 * Applies the library manager changes that the undoable actions ask for. Every change runs inside
 * Modify, which gets a writable object, applies the change, then stores the result. The store goes
 * through the open editor, or straight to the object manager once the editor is disposed. Deleted
 * items are kept by id, so a later add with the same id puts that item back instead of building a
 * new one. The change methods return the replaced values, which the swap actions keep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LibManEditor.Placeholder;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
    /// <summary>
    /// The changes of the library manager object that the undoable actions of the editor make: each
    /// one changes the object, stores it and shows it again in the editor. A deleted item is kept,
    /// so that adding it again with its id restores it as it was.
    /// </summary>
    internal class LibManUndoRedoPerformer : ILibManUndoRedoPerformer
    {
        private readonly LibManController _controller;
        /// <summary>
        /// Kept items are stored by their id, and an entry is removed when its item is restored.
        /// </summary>
        private readonly Dictionary<long, ILibManItem> _deletedItems = new Dictionary<long, ILibManItem>();

        internal LibManUndoRedoPerformer(LibManController controller)
        {
            _controller = controller;
        }

        public ILibManViewListener ViewListener => _controller;

        private T Modify<T>(Func<ILibManObject, T> change)
        {
            LibManControl editor = (LibManControl)_controller.GetEditor();
            bool bEditorAlive = !editor.IsDisposed;
            // An open editor supplies the object and then saves and reloads it. After the editor
            // is closed, an undo or redo still gets the object from the object manager and sets it
            // there.
            IMetaObject mo = bEditorAlive ? editor.GetObjectToModify() : APEnvironment.ObjectMgr.GetObjectToModify(editor.ProjectHandle, editor.ObjectGuid);
            // The object is assumed to be an ILibManObject; the cast throws otherwise.
            T result = change((ILibManObject)mo.Object);
            if (bEditorAlive)
            {
                editor.Save(true);
                editor.Reload();
            }
            else
            {
                APEnvironment.ObjectMgr.SetObject(mo, true, null);
            }
            return result;
        }

        public ILibManItem DoDelete(long nItemId)
        {
            return Modify(lmo =>
            {
                // Takes the first item in GetAllLibraries(false) with the id. It returns null if
                // none matches, though the object is still saved. The item replaces any earlier
                // one kept under this id.
                foreach (ILibManItem item in lmo.GetAllLibraries(false))
                {
                    if (item.Id == nItemId)
                    {
                        lmo.Remove(item);
                        _deletedItems[nItemId] = item;
                        return item;
                    }
                }
                return null;
            });
        }

        private bool TryRestore(ILibManObject lmo, long nItemId, out long nRestoredId)
        {
            // The out id is the requested id even when nothing was restored.
            nRestoredId = nItemId;
            if (!_deletedItems.TryGetValue(nItemId, out ILibManItem item))
                return false;
            // The entry is dropped so an item can be restored only once.
            _deletedItems.Remove(nItemId);
            lmo.Add(item);
            return true;
        }

        public long DoAddManagedLibrary(long nItemId, string stName, string stNamespace, ExtendedLibManItemAttributes attributes,
            IDictionary<string, IExpression> parameterValues, bool replaceByPlaceholderIfPossible)
        {
            return Modify(lmo =>
            {
                // A restored item keeps its own name, namespace and attributes; the arguments are
                // not used.
                if (TryRestore(lmo, nItemId, out long nId))
                    return nId;
                var item = new ManagedLibManItem(stName);
                item.Namespace = GetNamespace(stNamespace, item.ManagedLibrary, stName);
                attributes?.WriteToItem(item);
                lmo.Add(item);
                return item.Id;
            });
        }

        public long DoAddPlaceholderLibrary(long nItemId, string stPlaceholderName, string stDefaultResolution, Guid resolverGuid,
            string stNamespace, ExtendedLibManItemAttributes attributes)
        {
            return Modify(lmo =>
            {
                if (TryRestore(lmo, nItemId, out long nId))
                    return nId;
                // An empty resolver guid is replaced by the loader's default placeholder resolver.
                if (resolverGuid == Guid.Empty)
                    resolverGuid = APEnvironment.LibraryLoader.DefaultPlaceholderResolverTypeGuid;
                var item = new PlaceholderLibManItem(stPlaceholderName, stDefaultResolution, resolverGuid);
                // The library is looked up by the default resolution; a null resolution is looked
                // up as an empty string.
                IManagedLibrary library = APEnvironment.ManagedLibraryMgr.FindLibrary(stDefaultResolution ?? string.Empty, out _);
                // The namespace falls back to the default resolution, or to the placeholder name
                // when no resolution is given.
                item.Namespace = GetNamespace(stNamespace, library, stDefaultResolution ?? stPlaceholderName);
                attributes?.WriteToItem(item);
                lmo.Add(item);
                return item.Id;
            });
        }

        /// <summary>
        /// The namespace given, unless it is empty or a display name; else the default namespace of
        /// the library, or the title of the display name.
        /// </summary>
        private static string GetNamespace(string stNamespace, IManagedLibrary library, string stDisplayName)
        {
            // A namespace is used as given only if it is non-empty and does not parse as a display
            // name. Otherwise a found library supplies its default namespace. If there is none,
            // the name part of the parsed display name is turned into a valid identifier, falling
            // back to stDisplayName.
            if (!string.IsNullOrEmpty(stNamespace) && !Common.ParseDisplayName(stNamespace, out _, out _, out _))
                return stNamespace;
            if (library != null)
                return PELTELOR.ElreVia.LibManObject.Common.GetDefaultNamespace(library);
            string stTitle = Common.ParseDisplayName(stNamespace ?? stDisplayName, out string stName, out _, out _) ? stName : stDisplayName;
            return PELTELOR.ElreVia.LibManObject.Common.MakeValidIdentifier(stTitle);
        }

        public string DoChangeNamespace(long nItemId, string stNamespace)
        {
            return Modify(lmo =>
            {
                // For a missing item, nothing changes and null is returned.
                ILibManItem item = lmo.Find(nItemId);
                string stOld = item?.Namespace;
                if (item != null)
                    item.Namespace = stNamespace;
                return stOld;
            });
        }

        public void DoChangeExtendedAttributes(long nItemId, ExtendedLibManItemAttributes attributes, out ExtendedLibManItemAttributes oldAttributes)
        {
            // A local captures the value, because a lambda cannot assign an out parameter.
            ExtendedLibManItemAttributes old = null;
            Modify(lmo =>
            {
                ILibManItem item = lmo.Find(nItemId);
                if (item != null)
                {
                    old = ExtendedLibManItemAttributes.CreateFromItem(item);
                    attributes.WriteToItem(item);
                }
                // The zero only satisfies Modify's generic result.
                return 0;
            });
            oldAttributes = old;
        }

        /// <summary>
        /// The default resolution of a placeholder is fixed when it is added: the item is replaced by
        /// one with the new resolution (same namespace and attributes); the old resolution is returned.
        /// </summary>
        public string DoChangeDefaultResolution(long nItemId, string stDefaultResolution)
        {
            return Modify(lmo =>
            {
                // If the item is missing or is not an IPlaceholderLibManItem2, null is returned.
                if (!(lmo.Find(nItemId) is IPlaceholderLibManItem2 placeholder))
                    return null;
                // The new item keeps the placeholder name, resolver and namespace; the attributes
                // are copied next.
                var item = new PlaceholderLibManItem(placeholder.PlaceholderName, stDefaultResolution, placeholder.ResolverGuid) { Namespace = placeholder.Namespace };
                ExtendedLibManItemAttributes.CreateFromItem(placeholder).WriteToItem(item);
                // The old item is removed before its replacement is added.
                lmo.Remove(placeholder);
                lmo.Add(item);
                return placeholder.DefaultResolution;
            });
        }

        /// <summary>
        /// Changes the placeholder redirections; the redirections before are returned.
        /// </summary>
        internal Dictionary<string, string> DoChangePlaceholderRedirection(GenericPlaceholderRedirectionModifyingAction action)
        {
            return Modify(lmo =>
            {
                // The object is assumed to implement ILibManObject5; the cast throws otherwise.
                var lmo5 = (ILibManObject5)lmo;
                IPlaceholderRedirection redirection = lmo5.PlaceholderRedirection;
                // The snapshot of redirection names to resolutions is taken before the action
                // runs; the action's bool result is ignored.
                Dictionary<string, string> old = redirection.GetRedirectedPlaceholderNames().ToDictionary(n => n, redirection.GetRedirectedPlaceholderResolution);
                action(lmo5, redirection);
                return old;
            });
        }

        /// <summary>
        /// Sets the parameter values of the libraries (by library, the expression texts by
        /// parameter); the values before are returned the same way.
        /// </summary>
        internal Dictionary<string, Dictionary<string, string>> DoChangeParameterValues(Dictionary<string, Dictionary<string, string>> values)
        {
            return Modify(lmo =>
            {
                var libMan = (PELTELOR.ElreVia.LibManObject.LibManObject)lmo;
                // Old values are read only for the libraries named in values, and before any is
                // set. Each expression is kept as its ToString text, so the returned dictionary
                // has the same shape as the input.
                Dictionary<string, Dictionary<string, string>> old = values.Keys.ToDictionary(k => k, k => libMan.GetParameterValues(k).ToDictionary(v => v.Key, v => v.Value.ToString()));
                foreach (KeyValuePair<string, Dictionary<string, string>> entry in values)
                    libMan.SetParameterValues(entry.Key, entry.Value);
                return old;
            });
        }
    }
}
