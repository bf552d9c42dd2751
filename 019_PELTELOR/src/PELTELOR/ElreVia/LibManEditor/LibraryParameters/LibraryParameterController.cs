/*
 * Builds the parameter tree from the libraries of a library manager and carries out the dialog's
 * commands on it. Initialize reads the variable lists that hold constants from each referenced
 * library and fills the tree with the values the library manager stores; the view listener then
 * receives the model and its button states. Edits, resets and imports change only the values in
 * the tree, and Export writes them to files. CanCloseDialog must pass before ApplyChanges, which
 * records every changed library as one action in the editor's undo history.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.LibManEditor.LibManCtrl;
using PELTELOR.ElreVia.LibManEditor.LibraryParameters.Export;
using PELTELOR.ElreVia.LibManEditor.LibraryParameters.Import;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.LibraryParameters
{
    /// <summary>
    /// The parameters of the libraries of a library manager: the constants of the libraries'
    /// variable lists, with the values the library manager sets for them. Values are edited, reset,
    /// exported to and imported from files (one line a constant: list;constant;type;value) and
    /// stored in the library manager as one undoable step.
    /// </summary>
    internal class LibraryParameterController : ILibraryParameterViewListener
    {
        /// <summary>
        /// Column separator of the export and import files, whose lines read
        /// list;constant;type;value.
        /// </summary>
        private const char SEPARATOR = ';';

        private readonly ILibraryParameterModelListener _modelListener;
        private LibraryParameterTreeTableModel _model;
        private LibManControl _editor;
        /// <summary>
        /// The node last reported by NodeSelected; Reset() without an argument acts on it.
        /// </summary>
        private AbstractTreeTableNode _selectedNode;

        internal LibraryParameterController(ILibraryParameterModelListener modelListener)
        {
            _modelListener = modelListener;
        }

        /// <summary>
        /// Valid only after Initialize has created the model.
        /// </summary>
        public bool LibraryParametersExist => _model.Libraries.Any();

        public void Initialize(IProgressCallback progressCallback, LibManControl lmc, ILibManObject9 libManObject)
        {
            _editor = lmc;
            _model = new LibraryParameterTreeTableModel();
            ILibManItem[] items = libManObject.GetAllLibraries(false);
            // One progress step per library item, each named after the item.
            progressCallback.NextTask(Strings.ReadingLibraryParameters, items.Length, string.Empty);
            try
            {
                foreach (ILibManItem item in items)
                {
                    progressCallback.TaskProgress(item.Name, 1);
                    // Items whose library cannot be resolved are skipped and get no node.
                    IManagedLibrary library = Common.GetReferencedLibrary(item, out _);
                    if (library == null)
                        continue;
                    // A library counts as verified only when it supports verification and reports
                    // itself verified; the documentation then marks its lists as signed.
                    var libraryNode = new LibraryParameterTreeTableModel.LibraryNode(item.Name, item.Namespace, library is IManagedLibrary6 library6 && library6.SupportsVerification && library6.IsVerified());
                    // Without that interface no stored values are read, so every constant starts
                    // at its default value.
                    Dictionary<string, IExpression> values = (libManObject as ILibManObject11)?.GetParameterValues(item.Name) ?? new Dictionary<string, IExpression>();
                    foreach (ISignature list in ReadParameterLists(library))
                    {
                        var listNode = new LibraryParameterTreeTableModel.ListNode(libraryNode, list);
                        foreach (IVariable constant in list.All.Where(v => v.GetFlag(VarFlag.ConstVar)))
                        {
                            // The key list.constant matches ParameterNode.Key, so a value found
                            // here is the one ApplyChanges writes back. A constant without a
                            // stored value gets null and shows its default.
                            values.TryGetValue(list.OrgName + "." + constant.OrgName, out IExpression value);
                            new LibraryParameterTreeTableModel.ParameterNode(listNode, constant, value?.ToString());
                        }
                    }
                    // Libraries without parameter lists never appear in the tree.
                    if (libraryNode.HasChildren)
                        _model.AddLibrary(libraryNode);
                }
            }
            finally
            {
                // Progress is finished even when reading fails.
                progressCallback.Finish();
            }
            _modelListener.SetTableModel(_model);
            _modelListener.SetEnabled(EEditorPosition.Export, LibraryParametersExist);
            _modelListener.SetEnabled(EEditorPosition.Import, LibraryParametersExist);
            _modelListener.SetEnabled(EEditorPosition.Ok, LibraryParametersExist);
            // Starts with no selection, so Reset is disabled.
            NodeSelected(null);
        }

        /// <summary>
        /// The parameter lists of the library: the variable lists with constants, read from the
        /// library opened for the time of reading.
        /// </summary>
        private static List<ISignature> ReadParameterLists(IManagedLibrary library)
        {
            // Loads the library temporarily under an id that is used below to find its compile
            // context.
            string stId = APEnvironment.LibraryLoader.LoadTemporaryLibrary(library, APEnvironment.ManagedLibraryMgr.GetFilePath(library), out _);
            try
            {
                // Queued libraries are processed first so that the loaded library's context is
                // present in LibraryContexts.
                if (APEnvironment.LanguageModelMgr.PendingLibrariesInLoadQueue > 0)
                    APEnvironment.LanguageModelMgr.ProcessQueuedLibraryPreCompileContexts(true);
                IPreCompileContext context = APEnvironment.LanguageModelMgr.LibraryContexts.FirstOrDefault(c => c.LibraryPath == stId);
                // Only global variable lists with at least one constant count, sorted by name
                // ignoring case. ToList runs the query before the finally block unloads the
                // library. Without a context the result is empty.
                return ((context as ICompileContextCommon)?.AllSignatures ?? new ISignature[0])
                    .Where(s => s.POUType == Operator.GVL && s.All.Any(v => v.GetFlag(VarFlag.ConstVar)))
                    .OrderBy(s => s.OrgName, StringComparer.OrdinalIgnoreCase).ToList();
            }
            finally
            {
                APEnvironment.LibraryLoader.UnloadTemporaryLibrary(stId);
            }
        }

        /// <summary>
        /// A list or constant shows the documentation of its list.
        /// </summary>
        public void NodeSelected(AbstractTreeTableNode node)
        {
            _selectedNode = node;
            // Reset applies to any selected node; selecting a library resets all of its constants.
            _modelListener.SetEnabled(EEditorPosition.Reset, node != null);
            // A library node yields no list, so the documentation already shown stays unchanged.
            LibraryParameterTreeTableModel.ListNode list = node as LibraryParameterTreeTableModel.ListNode ?? (node as LibraryParameterTreeTableModel.ParameterNode)?.ListNode;
            if (list != null)
                _modelListener.ShowDocumentation(new SignatureOrPropertyInfo(list.Signature), list.LibraryNode.Verified, _editor.GetObjectToRead().ParentObjectGuid);
        }

        /// <summary>
        /// The constants below the node get their default values.
        /// </summary>
        public void Reset(AbstractTreeTableNode node)
        {
            // ParametersOf walks down from the node, so a list resets its own constants and a
            // library resets those of all its lists.
            foreach (LibraryParameterTreeTableModel.ParameterNode parameter in LibraryParameterTreeTableModel.ParametersOf(node))
                parameter.Value = parameter.DefaultValue;
            // Refreshes the view after the values have changed.
            _model.Changed();
        }

        public void Reset()
        {
            if (_selectedNode != null)
                Reset(_selectedNode);
        }

        /// <summary>
        /// The lists chosen are written into the folder chosen, one file a library (named by its namespace).
        /// </summary>
        public void Export()
        {
            using (var dialog = new LibraryParameterExportDialog(_model.Libraries))
            {
                // The folder browser opens only after the selection has been confirmed; cancelling
                // either dialog exports nothing.
                if (!_modelListener.DisplayExportSelectionDialog(dialog) || !_modelListener.DisplayFolderBrowserDialog(out string stFolder))
                    return;
                _modelListener.SetFrameCursor(Cursors.WaitCursor);
                try
                {
                    // Grouping by library gives one file per library. Each line is written as
                    // list;constant;type;value, e.g. GVL_Param;MaxCount;INT;10.
                    foreach (IGrouping<LibraryParameterTreeTableModel.LibraryNode, LibraryParameterTreeTableModel.ListNode> library in dialog.CheckedLists.GroupBy(l => l.LibraryNode))
                    {
                        File.WriteAllLines(Path.Combine(stFolder, library.Key.Namespace + ".csv"), library.SelectMany(LibraryParameterTreeTableModel.ParametersOf)
                            .Select(p => string.Join(SEPARATOR.ToString(), p.ListNode.Signature.OrgName, p.Name, p.Type, p.Value)));
                    }
                }
                finally
                {
                    // The cursor is restored even when writing a file throws.
                    _modelListener.SetFrameCursor(Cursors.Default);
                }
            }
        }

        /// <summary>
        /// The values of the files are taken over; lines that do not fit are listed in the summary.
        /// </summary>
        public void Import(IEnumerable<string> filenames)
        {
            // Each issue holds the file, the line (1-based, or 0 for the whole file), the issue
            // and the line's text.
            var issues = new List<(string, int, EImportIssue, string)>();
            var imported = new List<LibraryParameterTreeTableModel.ParameterNode>();
            _modelListener.SetFrameCursor(Cursors.WaitCursor);
            try
            {
                foreach (string stFile in filenames)
                {
                    string[] lines;
                    try
                    {
                        // Only read and access failures are listed as issues. Other exceptions end
                        // the import and reach the caller after the cursor has been reset.
                        lines = File.ReadAllLines(stFile);
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        issues.Add((stFile, 0, EImportIssue.Exception, ex.Message));
                        continue;
                    }
                    // A file with no lines, or only blank ones, is reported once. Otherwise blank
                    // lines are skipped without an issue.
                    if (lines.All(string.IsNullOrWhiteSpace))
                        issues.Add((stFile, 0, EImportIssue.EmptyFile, string.Empty));
                    for (int i = 0; i < lines.Length; i++)
                    {
                        if (string.IsNullOrWhiteSpace(lines[i]))
                            continue;
                        // Lines are taken over one by one, so the valid lines of a file that also
                        // has bad ones are still imported.
                        EImportIssue issue = ImportLine(lines[i], imported);
                        if (issue != EImportIssue.None)
                            issues.Add((stFile, i + 1, issue, lines[i]));
                    }
                }
            }
            finally
            {
                _modelListener.SetFrameCursor(Cursors.Default);
            }
            // The tree is refreshed even if nothing was imported, and the first constant taken
            // over is selected.
            _model.Changed();
            if (imported.Count > 0)
                _modelListener.SelectNode(imported[0]);
            if (issues.Count > 0)
            {
                using (var dialog = new ImportSummaryDialog(issues))
                    _modelListener.DisplayImportSummaryDialog(dialog);
            }
        }

        private EImportIssue ImportLine(string stLine, List<LibraryParameterTreeTableModel.ParameterNode> imported)
        {
            // The line is split into at most four parts, so a value that itself contains the
            // separator stays whole: "GVL;C;STRING;'a;b'" gives the value "'a;b'".
            string[] columns = stLine.Split(new[] { SEPARATOR }, 4);
            if (columns.Length != 4)
                return EImportIssue.UnexpectedNumberOfColumns;
            // List, constant and type are matched ignoring case and surrounding spaces; the first
            // mismatch decides which issue is returned.
            LibraryParameterTreeTableModel.ListNode list = _model.Lists.FirstOrDefault(l => string.Equals(l.Signature.OrgName, columns[0].Trim(), StringComparison.OrdinalIgnoreCase));
            if (list == null)
                return EImportIssue.ParameterlistNotFound;
            var parameter = (LibraryParameterTreeTableModel.ParameterNode)list.Children.FirstOrDefault(p => string.Equals(((LibraryParameterTreeTableModel.ParameterNode)p).Name, columns[1].Trim(), StringComparison.OrdinalIgnoreCase));
            if (parameter == null)
                return EImportIssue.VariableNotFound;
            if (!string.Equals(parameter.Type, columns[2].Trim(), StringComparison.OrdinalIgnoreCase))
                return EImportIssue.UnexpectedType;
            // The value goes through SetValue, which trims it and turns a blank value into the
            // default value. A constant named in several lines keeps the last value.
            parameter.SetValue(LibraryParameterTreeTableModel.COLIDX_VALUE, columns[3]);
            imported.Add(parameter);
            return EImportIssue.None;
        }

        /// <summary>
        /// Every value is an expression; the first that is not is selected and reported.
        /// </summary>
        public bool CanCloseDialog()
        {
            var builder = (ILanguageModelBuilder4)APEnvironment.LanguageModelMgr.CreateLanguageModelBuilder();
            // Values equal to the default are not parsed. The check stops at the first other value
            // that parses to an error expression.
            LibraryParameterTreeTableModel.ParameterNode invalid = _model.Libraries.SelectMany(LibraryParameterTreeTableModel.ParametersOf)
                .FirstOrDefault(p => p.Value != p.DefaultValue && builder.ParseExpression(p.Value, false) is IErrorExpression);
            if (invalid == null)
                return true;
            _modelListener.SelectNode(invalid);
            // The message shows the value and its list.constant key.
            APEnvironment.MessageService.Error(string.Format(Strings.InvalidParameterValue, invalid.Value, invalid.Key));
            return false;
        }

        /// <summary>
        /// The values of each library whose values changed are stored in the library manager, all
        /// libraries as one undoable step.
        /// </summary>
        public bool ApplyChanges()
        {
            var changes = new Dictionary<string, Dictionary<string, string>>();
            foreach (LibraryParameterTreeTableModel.LibraryNode library in _model.Libraries)
            {
                LibraryParameterTreeTableModel.ParameterNode[] parameters = LibraryParameterTreeTableModel.ParametersOf(library).ToArray();
                // A library counts as changed when any constant's value to store differs from its
                // stored one; e.g. a stored 5 reset to the default gives null, not 5. Only
                // non-null values are then sent, keyed list.constant, so a library whose constants
                // all returned to their defaults is sent with an empty dictionary.
                if (parameters.Any(p => p.NewStoredValue != p.StoredValue))
                    changes[library.Library] = parameters.Where(p => p.NewStoredValue != null).ToDictionary(p => p.Key, p => p.NewStoredValue);
            }
            if (changes.Count > 0)
            {
                ILibManViewListener viewListener = _editor.LibManViewListener;
                // All changed libraries go into one action, which the editor's view listener
                // executes and records as one undoable step.
                viewListener.ExecuteAndRecordAction(new ChangeLibraryParametersAction((LibManUndoRedoPerformer)viewListener.UndoRedoPerformer, changes));
            }
            // Returns true in every case.
            return true;
        }
    }
}
