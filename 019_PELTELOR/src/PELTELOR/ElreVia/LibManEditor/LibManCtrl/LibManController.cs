/*
 * Controls the library manager editor. It opens the dialogs, turns buttons on or off from the
 * current tree selection, and rebuilds the tree model. Every change goes through
 * ExecuteAndRecordAction, which runs an undoable action against the shared LibManUndoRedoPerformer
 * and then records it with the project's undo manager. Changes to several items are wrapped in one
 * compound action, so they undo together. The item ids that an action returns become the new
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LibManEditor.AddManagedLibrary;
using PELTELOR.ElreVia.LibManEditor.LibraryFinder;
using PELTELOR.ElreVia.LibManEditor.LibraryParameters;
using PELTELOR.ElreVia.LibManEditor.Placeholder;
using PELTELOR.ElreVia.LibManEditor.PlaceholdersDialog;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
    /// <summary>
    /// The controller of the library manager editor: builds the library tree, enables the toolbar
    /// for the selection and runs its actions, the changes as undoable actions.
    /// </summary>
    internal class LibManController : ILibManViewListener, IPlaceholderDialogConsumer
    {
        /// <summary>The batch command words of the add-library command.</summary>
        internal static readonly string[] BATCH_ADDLIBRARY = { "librarymanager", "addlibrary" };

        private readonly LibManControl _editor;
        private readonly ILibManModelListener _modelListener;
        private readonly LibManUndoRedoPerformer _performer;
        /// <summary>
        /// Caches the last enabled state of each position. A position that was never set counts as
        /// disabled.
        /// </summary>
        private readonly Dictionary<EEditorPosition, bool> _enabled = new Dictionary<EEditorPosition, bool>();
        /// <summary>
        /// Holds the selection last reported by NodeSelectionChanged; Delete and
        /// ShowPropertiesDialog act on the top-level part of it.
        /// </summary>
        private LibraryTreeNode[] _selectedTopLevelNodes = new LibraryTreeNode[0];
        private LibraryTreeNode[] _selectedNodes = new LibraryTreeNode[0];

        internal LibManController(LibManControl editor, ILibManModelListener modelListener)
        {
            _editor = editor;
            _modelListener = modelListener;
            _performer = new LibManUndoRedoPerformer(this);
        }

        public IEditor GetEditor() => _editor;

        public ILibManUndoRedoPerformer UndoRedoPerformer => _performer;

        private IUndoManager UndoManager => APEnvironment.ObjectMgr.GetUndoManager(_editor.ProjectHandle);

        /// <summary>
        /// Redo runs before the action is recorded, so an action whose Redo throws is never
        /// recorded. A result that is not a long array counts as no ids.
        /// </summary>
        public long[] ExecuteAndRecordAction(IUndoableAction action)
        {
            object result = action.Redo();
            UndoManager.AddAction(action);
            return result as long[] ?? new long[0];
        }

        public bool IsEnabled(EEditorPosition eEditorPosition)
        {
            return _enabled.TryGetValue(eEditorPosition, out bool bEnabled) && bEnabled;
        }

        private void SetEnabled(EEditorPosition eEditorPosition, bool bEnable)
        {
            _enabled[eEditorPosition] = bEnable;
            // The cache and the view are updated together, so IsEnabled matches what the toolbar
            // shows.
            _modelListener.SetEnabled(eEditorPosition, bEnable);
        }

        /// <summary>
        /// All buttons are shown; the editor shows the object (which builds the tree).
        /// </summary>
        public void PresentationLayerCreated()
        {
            _modelListener.SetVisible(EEditorPosition.Repository, true);
            _modelListener.SetVisible(EEditorPosition.Placeholders, true);
            _modelListener.SetVisible(EEditorPosition.Parameters, true);
            _modelListener.SetVisible(EEditorPosition.DownloadMissingLibraries, true);
            _modelListener.SetVisible(EEditorPosition.TryToReload, true);
            _editor.Reload();
        }

        public void PresentationLayerDestroyed()
        {
        }

        /// <summary>
        /// The placeholders and their resolutions; the redirections changed there are one undo step.
        /// </summary>
        public void ShowPlaceholders()
        {
            using (var dialog = new PlaceholderDialog(GetLibManObject(false), this))
                _modelListener.ShowDialog(dialog);
        }

        public void ModifyPlaceholderRedirection(GenericPlaceholderRedirectionModifyingAction action)
        {
            // The redirection change becomes one recorded undo step.
            ExecuteAndRecordAction(new ChangePlaceholderRedirectionAction(_performer, action));
        }

        /// <summary>
        /// Where each library is used; the places chosen are selected by the consumer.
        /// </summary>
        public void ShowSummary(ILibraryFinderConsumer consumer)
        {
            using (var dialog = new LibraryFinderDialog(GetLibManObject(false).GetLibraryHierarchyCompact(), consumer))
                _modelListener.ShowDialog(dialog);
        }

        /// <summary>
        /// The parameters of the libraries; the values stored there are one undo step.
        /// </summary>
        public void ShowParameterDialog()
        {
            using (var dialog = new LibraryParameterDialog(APEnvironment.Engine.StartLengthyOperation(), _editor, GetLibManObject(false)))
                _modelListener.ShowDialog(dialog);
        }

        /// <summary>
        /// The libraries that are not installed, to download them; the tree is shown anew afterwards.
        /// </summary>
        public void DownloadMissingLibraries()
        {
            // Only the concrete LibManObject can list the libraries that are not available; for
            // any other object nothing happens.
            if (!(GetLibManObject(false) is PELTELOR.ElreVia.LibManObject.LibManObject libMan))
                return;
            using (var dialog = new LibraryDownloadDialog(libMan.GetUnavailableLibraries(), _editor.ProjectHandle, _editor.ObjectGuid))
                _modelListener.ShowDialog(dialog);
            // The tree is reloaded however the dialog was closed, since downloads may have changed
            // which libraries are available.
            _editor.Reload();
        }

        /// <summary>
        /// What each state of a library in the tree means.
        /// </summary>
        public void ShowIconExplanation()
        {
            var sb = new StringBuilder();
            // The explanations appear in the message in this order, one per line.
            foreach (string stExplanation in new[] { Strings.IconExplanationSigned, Strings.IconExplanationSignedAtLeastOneUnsignedDependency,
                Strings.IconExplanationSignedLegacy, Strings.IconExplanationUnsigned, Strings.IconExplanationSourceLibrary,
                Strings.IconExplanationNotAvailable, Strings.IconExplanationNotAvailableOptional, Strings.IconExplanationUnlicensed, Strings.IconExplanationTampered })
            {
                sb.AppendLine(stExplanation);
            }
            APEnvironment.MessageService.Information(sb.ToString());
        }

        public void ShowRepositoryDialog()
        {
            using (var dialog = new LibraryRepositoryDialog())
                _modelListener.ShowDialog(dialog);
            _editor.Reload();
        }

        /// <summary>
        /// Namespace and attributes of the selected top-level library, changed as one undo step.
        /// </summary>
        public void ShowPropertiesDialog()
        {
            // Needs exactly one selected top-level node that has an item.
            if (_selectedTopLevelNodes.Length != 1 || _selectedTopLevelNodes[0].Item == null)
                return;
            ILibManItem item = _selectedTopLevelNodes[0].Item;
            using (var dialog = new LibraryPropertiesDialog(item))
            {
                if (_modelListener.ShowDialog(dialog) != DialogResult.OK)
                    return;
                // An empty namespace from the dialog keeps the current one.
                string stNamespace = dialog.Namespace.Length > 0 ? dialog.Namespace : item.Namespace;
                ExtendedLibManItemAttributes attributes = dialog.Attributes;
                // An action is recorded only if the namespace or the attributes differ from the
                // item's current values. If OK changes nothing, no undo step is added.
                if (stNamespace != item.Namespace || !attributes.Equals(ExtendedLibManItemAttributes.CreateFromItem(item)))
                    _modelListener.SetSelectedNodes(ExecuteAndRecordAction(new ChangeLibraryPropertiesAction(_performer, item.Id, stNamespace, attributes)));
            }
        }

        public void ShowDetailsDialog()
        {
            if (_selectedNodes.Length != 1)
                return;
            IManagedLibrary library = Common.GetReferencedLibrary(_selectedNodes[0].Item, out IManagedLibraryRepository repository);
            if (library == null)
                return;
            using (var dialog = new ManagedLibraryDetailsDialog())
            {
                dialog.Initialize(library, repository, Guid.Empty);
                _modelListener.ShowDialog(dialog);
            }
        }

        /// <summary>
        /// Removes the selected top-level libraries after the prompt, as one undo step.
        /// </summary>
        public void Delete()
        {
            // Only nodes that support deletion are taken. In a mixed selection, the others are
            // simply skipped.
            long[] itemIds = _selectedTopLevelNodes.Where(n => n.SupportsDelete).Select(n => n.ItemId).ToArray();
            if (itemIds.Length == 0)
                return;
            // The prompt text matches the count, and Yes is the default answer.
            string stPrompt = itemIds.Length == 1 ? Strings.RemoveLibraryPrompt : Strings.RemoveLibrariesPrompt;
            if (APEnvironment.MessageService.Prompt(stPrompt, PromptChoice.YesNo, PromptResult.Yes) != PromptResult.Yes)
                return;
            IUndoManager undoManager = UndoManager;
            // All deletions become one undo step. The finally block closes the compound action
            // even if one deletion throws.
            undoManager.BeginCompoundAction(Strings.UndoDeleteLibrary);
            try
            {
                foreach (long nItemId in itemIds)
                    ExecuteAndRecordAction(new DeleteLibraryAction(_performer, nItemId));
            }
            finally
            {
                undoManager.EndCompoundAction();
            }
        }

        /// <summary>
        /// Exports the selected library into a file.
        /// </summary>
        public void Export()
        {
            IManagedLibrary library = _selectedNodes.Length == 1 ? Common.GetReferencedLibrary(_selectedNodes[0].Item, out _) : null;
            if (library != null)
                LibraryUIServices.Singleton.ExportLibrary(_modelListener.Win32Window, library);
        }

        public ILibManObject9 GetLibManObject(bool bToModify)
        {
            // Returns null if the editor's object does not implement ILibManObject9.
            return _editor.GetLibManObject(bToModify) as ILibManObject9;
        }

        public bool IsLibManUnderDevice(ILibManObject lmo)
        {
            IMetaObject mo = lmo?.MetaObject;
            // The library manager counts as under a device when a parent device object exists for
            // its meta object.
            return mo != null && Common.GetParentDeviceObject(mo.ProjectHandle, mo.ObjectGuid) != null;
        }

        public bool IsLibManUnderDevice()
        {
            return IsLibManUnderDevice(GetLibManObject(false));
        }

        public bool CanExecuteStandardCommand(Guid commandGuid) => false;

        public void ExecuteStandardCommand(Guid commandGuid)
        {
        }

        /// <summary>
        /// The add-library dialog; the libraries chosen are added.
        /// </summary>
        public void Add()
        {
            using (var dialog = new AddManagedLibraryDialog(_editor.ProjectHandle, _editor.ObjectGuid))
            {
                if (_modelListener.ShowDialog(dialog) == DialogResult.OK)
                    AddNewLibraries(null, dialog.AddResult);
            }
        }

        /// <summary>
        /// Adds the libraries, from the dialog's result or else from the batch arguments, as one undo
        /// step, and selects them.
        /// </summary>
        public void AddNewLibraries(string[] arguments, IEnumerable<AbstractAddInfo> addInfo)
        {
            // A dialog result wins; the batch arguments are parsed only when no add infos were
            // given.
            if (addInfo == null && arguments != null)
                addInfo = AbstractAddInfo.ParseBatchArgumentsList(BATCH_ADDLIBRARY, arguments);
            // With nothing to add, no compound action is opened.
            if (addInfo == null || !addInfo.Any())
                return;
            var itemIds = new List<long>();
            IUndoManager undoManager = UndoManager;
            undoManager.BeginCompoundAction(Strings.UndoAddLibrary);
            try
            {
                foreach (AbstractAddInfo info in addInfo)
                    itemIds.AddRange(ExecuteAndRecordAction(new AddLibraryAction(_performer, info)));
            }
            finally
            {
                undoManager.EndCompoundAction();
            }
            // The new items are selected only after the compound action is closed.
            _modelListener.SetSelectedNodes(itemIds.ToArray());
        }

        public void NodeSelectionChanged(IEnumerable<LibraryTreeNode> selectedTopLevelNodes, IEnumerable<LibraryTreeNode> selectedNodes)
        {
            _selectedTopLevelNodes = selectedTopLevelNodes.ToArray();
            _selectedNodes = selectedNodes.ToArray();
            // Delete is enabled only when every selected node is top-level (the two counts are
            // equal) and each one supports deletion. Example: one library plus one of its
            // dependencies gives counts 1 and 2, so Delete stays disabled.
            SetEnabled(EEditorPosition.Delete, _selectedTopLevelNodes.Length > 0 && _selectedTopLevelNodes.Length == _selectedNodes.Length && _selectedTopLevelNodes.All(n => n.SupportsDelete));
            // Details needs a single node that supports details and resolves to a referenced
            // library.
            SetEnabled(EEditorPosition.Details, _selectedNodes.Length == 1 && _selectedNodes[0].SupportsDetails && Common.GetReferencedLibrary(_selectedNodes[0].Item, out _) != null);
            SetEnabled(EEditorPosition.Properties, _selectedTopLevelNodes.Length == 1 && _selectedNodes.Length == 1);
        }

        /// <summary>
        /// This is null unless exactly one node with an item is selected.
        /// </summary>
        private IManagedLibrary SelectedLibrary => _selectedNodes.Length == 1 && _selectedNodes[0].Item != null ? Common.GetReferencedLibrary(_selectedNodes[0].Item, out _) : null;

        public bool HasLibraryCertificate => (SelectedLibrary as IManagedLibrary6)?.Certificate != null;

        public bool HasLibraryUntrustedSelfSignedCertificate => Common.UsesUntrustedSelfSignedCertificate(SelectedLibrary);

        public void TrustSelfSignedCertificate()
        {
            X509Certificate2 certificate = (SelectedLibrary as IManagedLibrary6)?.Certificate;
            if (certificate != null)
                APEnvironment.SecurityMgr.TrustCertificate(certificate);
        }

        /// <summary>
        /// The infos are read again; the tree is shown anew at once or with the next change.
        /// </summary>
        public void UpdateLibraryInfos(bool refreshTreeImmediately)
        {
            // The tree is rebuilt at once, whatever refreshTreeImmediately says.
            Reload(null);
        }

        /// <summary>
        /// A new tree of the object the editor shows now.
        /// </summary>
        public void Reload(X509Certificate2 cert)
        {
            // Each reload builds a new model from the object as read, not from the copy for
            // modifying. The cert argument is not used.
            var model = new LibraryTreeModel(this, new LibraryInfoTable(GetLibManObject(false)));
            _modelListener.SetTableModel(model);
            // Download is enabled when any library is unavailable, optional ones included.
            SetEnabled(EEditorPosition.DownloadMissingLibraries, model.LibInfoTable.AllLibraryInfos.Any(i => i.State == LibraryState.Unavailable || i.State == LibraryState.UnavailableOptional));
        }

        public bool InCompoundAction => false;

        public void TryToReloadLibrary()
        {
            _editor.Reload();
        }

        public void ExtensionPageChanged(ILibManEditorExtensionPage extPage)
        {
        }

        public void DoubleClickPerformed(LibraryTreeNode selectedTopLevelNode)
        {
            // The node argument is not used; details open for the current selection, which must be
            // a single node.
            ShowDetailsDialog();
        }
    }
}
