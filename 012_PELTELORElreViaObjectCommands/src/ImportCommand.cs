using System;
using System.Text;
using PELTELOR.ElreVia.Core.Commands;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core;
using System.IO;
using System.Xml;
using PELTELOR.ElreVia.Controls.Common;
using System.Diagnostics;
using System.ComponentModel;
using System.Resources;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.ObjectCommands
{
    [AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_import.htm")]
    [AssociatedOnlineHelpTopic("elrevia.chm::/Import.htm")]
    [AssociatedOnlineHelpTopic("core.ObjectCommands.Objects.chm::/Import....htm")]
    [TypeGuid("{97F08523-FF6E-4c15-A0C3-C0084FC5FE55}")]
    public class ImportCommand : IStandardCommand2, IHasContextlessName
    {
        #region IStandardCommand2 Members

        /// <summary>
        /// Arguments for the non-context menu call.
        /// </summary>
        /// <returns>Array with the single string "false"</returns>
        public string[] CreateBatchArguments()
        {
            return new string[] { "false" };
        }

        /// <summary>
        /// Arguments telling whether the command was called from the context menu.
        /// </summary>
        /// <param name="bContextMenu"><c>true</c> if for the context menu, otherwise <c>false</c>.</param>
        /// <returns>Array with the flag as string</returns>
        public string[] CreateBatchArguments(bool bContextMenu)
        {
            // ToString produces "True" or "False", which ExecuteBatch parses back.
            return new string[] { bContextMenu.ToString() };
        }

        #endregion

        #region ICommand Members

        /// <summary>
        /// Tool tip text identical to name.
        /// </summary>
        public string ToolTipText
        {
            get { return Name; }
        }

        /// <summary>
        /// Always visible outside the context menu.
        /// </summary>
        /// <returns><c>true</c> outside the context menu, otherwise the context menu visibility</returns>
        /// <param name="bContextMenu"><c>true</c> for context menu.</param>
        public bool IsVisible(bool bContextMenu)
        { 
            // In the context menu, visibility follows the shared helper. From the toolbar or a
            // main menu, the command is always shown.
            return !bContextMenu || ObjectCommandHelper.IsVisibleInContextMenu(false,false);                
        }

        /// <summary>
        /// Always same as small icon.
        /// </summary>
        public Icon LargeIcon
        {
            get { return SmallIcon; }
        }

        /// <summary>
        /// Returns the description text.
        /// </summary>
        public string Description
        {
            get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ImportDescription"); }
        }

        /// <summary>
        /// Returns the display name.
        /// </summary>
        public string Name
        {
            get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ImportName"); }
        }

        /// <summary>
        /// Enabled if project exists.
        /// </summary>
        public bool Enabled
        {
            // ExecuteBatch dereferences PrimaryProject without checking it, so it relies on this
            // property being true.
            get { return APEnvironment.Engine.Projects.PrimaryProject != null; }
        }

        /// <summary>
        /// Executes the batch command.
        /// </summary>
        /// <param name="arguments">1 string with parse-able <see cref="Boolean"/> telling whether called from the context menu</param>
        /// <exception cref="BatchInteractiveException">Called in batch mode</exception>
        /// <exception cref="BatchWrongArgumentTypeException">Wrong argument type</exception>
        /// <exception cref="BatchTooFewArgumentsException">Too few arguments</exception>
        /// <exception cref="BatchTooManyArgumentsException">Too many arguments</exception>
        /// <exception cref="ArgumentNullException">Argument null</exception>
        public void ExecuteBatch(string[] arguments)
        {
            if (arguments == null)
                throw new ArgumentNullException("arguments");
            if (arguments.Length < 1)
                throw new BatchTooFewArgumentsException(BatchCommand, arguments.Length, 1);
            if (arguments.Length > 1)
                throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 1);
            // Without a frame there is no window to own the file dialog, so the command cannot
            // run.
            if (APEnvironment.Engine.Frame == null)
                throw new BatchInteractiveException(BatchCommand);
            bool bContextMenu;
            try
            {
                // Boolean.Parse ignores case, so both "True" from CreateBatchArguments(bool) and
                // "false" from the parameterless overload are accepted.
                bContextMenu = Boolean.Parse(arguments[0]);
            }
            catch
            {
                throw new BatchWrongArgumentTypeException(BatchCommand, 0, "bool");
            }

            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = "export";
            dialog.Filter = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ImportFilter");
            dialog.Title = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ImportTitle");
            dialog.Multiselect = true;

            // This fixed key ties the stored dialog state to this command. Restore and store must
            // use the same key.
            Guid key = Guid.Parse("{1E6DC251-05B9-4d24-BC25-757F5A12436A}");
            FileDialogHelper.RestoreState(dialog, key);
            if (dialog.ShowDialog(APEnvironment.FrameForm) != DialogResult.OK)
                return;
            // The state is stored only after OK, so a cancelled dialog leaves the previous state
            // unchanged.
            FileDialogHelper.StoreState(dialog, key);

            // Messages from earlier imports or exports are cleared, so the message list shows only
            // this run.
            APEnvironment.MessageStorage.ClearMessages(ExportImportMessageCategory.Singleton);

            bool bHadErrors = false;
            bool bObjectsWereSkipped = false;
            // The project's last-change time is captured before any file is read. The summary
            // compares against it, so the success message appears only if the import changed
            // something.
            DateTime dtLastChange = APEnvironment.ObjectMgr.GetLastChange(APEnvironment.Engine.Projects.PrimaryProject.Handle);
            foreach (string stFile in dialog.FileNames)
            {
                try
                {
                    // Each file gets its own reporter, so progress, skip and error messages name
                    // the file they came from.
                    ProgressReporter reporter = new ProgressReporter(stFile);
                    using (AuthFileStream stream = AuthFile.OpenRead(stFile))
                    {
                        // With XmlResolver set to null, external entities and DTD references in
                        // the file are not resolved.
                        using (XmlReader reader = new XmlTextReader(new StreamReader(stream)) { XmlResolver = null })
                        {
                            while (reader.Read())
                            { 
                                //officially only one structured view per file is allowed
                                if (reader.NodeType != XmlNodeType.Element || reader.Name != "StructuredView")
                                    continue;

                                IStructuredView2 view;
                                ISVNode parent;

                                //If we import with context menu, we want to import into the selected structured view,
                                // and further we have to find out which node is selected and specified as parent.
                                // If we import without context menu (toolbar, Extras main menu),
                                // we directly import into the specified structured view
                                if (bContextMenu)
                                {
                                    ISVNode[] selected = APEnvironment.Engine.Projects.PrimaryProject.SelectedSVNodes;
                                    System.Diagnostics.Debug.Assert(selected != null);
                                    // With no selection, the target view comes from the Guid
                                    // attribute of the element. With one selected node, that
                                    // node's view is used and the node becomes the paste parent.
                                    switch (selected.Length)
                                    {
                                        case 0:
                                            parent = null;
                                            view = GetStructuredViewFromElement(reader);
                                            break;
                                        case 1:
                                            parent = selected[0];
                                            view = parent.StructuredView as IStructuredView2;
                                            break;
                                        default:
                                            APEnvironment.MessageService.Error(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "SelectImportTarget"), nameof(Strings.SelectImportTarget));
                                            // Several selected nodes give no single target. This
                                            // return ends the whole command: files not yet
                                            // processed are never read, and no summary is shown.
                                            return;
                                    }
                                    // If no view is found, only this element is skipped, and
                                    // reading goes on with the rest of the file.
                                    if (view == null)
                                        continue;
                                }
                                else
                                {
                                    parent = null;
                                    view = GetStructuredViewFromElement(reader);
                                    if (view == null)
                                        continue;
                                }

                                //dump inner xml to temporary file
                                string stTempFile = Path.GetTempFileName();
                                // The inner XML of the StructuredView element is copied to its own
                                // temporary file, so each paste attempt can open a fresh stream
                                // that starts at offset 0. The outer reader moves past this
                                // element while copying, and the while loop then carries on with
                                // any later elements.
                                using (XmlTextWriter writer = new XmlTextWriter(AuthFile.OpenWrite(stTempFile), null))
                                {
                                    XmlHelper.DumpInnerXml(writer, reader);
                                }

                                //paste file into structured view one time permitting only objects that restore text
                                //if we cancel in conflict handler, we have no way to find out, because command manager will ignore exception
                                try
                                {
                                    // The compact archive reader is tried first. Any exception
                                    // makes the catch below repeat the paste from the same
                                    // temporary file with the full XML archive reader.
                                    using (AuthFileStream streamTemp = AuthFile.OpenRead(stTempFile))
                                        view.PasteFromStream(parent, streamTemp, GUID_COMPACTXMLARCHIVEREADER,
                                            new StructuredViewPasteNodeEventHandler(reporter.HandleProgress),
                                            new StructuredViewPasteConflictEventHandler(reporter.HandleConflict),
                                            new StructuredViewPasteSkipEventHandler(reporter.HandleSkip));
                                }
                                catch //exception can be thrown if no stream from compact xml
                                {
                                    //paste file into structured view (force using reader)
                                    using (AuthFileStream streamTemp = AuthFile.OpenRead(stTempFile))
                                        view.PasteFromStream(parent, streamTemp, GUID_XMLARCHIVEREADER,
                                            new StructuredViewPasteNodeEventHandler(reporter.HandleProgress),
                                            new StructuredViewPasteConflictEventHandler(reporter.HandleConflict),
                                            new StructuredViewPasteSkipEventHandler(reporter.HandleSkip));
                                }
                                finally
                                {
                                    // The temporary file is deleted whether the pastes succeed or
                                    // fail. If the fallback paste also throws, that exception
                                    // reaches the per-file catch, and the file is logged as an
                                    // error.
                                    AuthFile.Delete(stTempFile);
                                }
                            }
                            // This is reached only if the whole file was read without an
                            // exception. Skips from a file that later failed are not added here,
                            // but that file's error still decides the summary.
                            bObjectsWereSkipped |= reporter.ObjectsWereSkipped;
                        }
                    }
                }
                catch (Exception exc)
                {
                    APEnvironment.MessageStorage.AddMessage(ExportImportMessageCategory.Singleton, new ImportErrorMessage(stFile, exc));
                    bHadErrors = true;
                }
            }

            // Errors take priority over skipped objects. If neither happened and the project did
            // not change, no message is shown.
            if (bHadErrors)
            {
                APEnvironment.MessageService.Warning(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ErrorsDuringImport"), nameof(Strings.ErrorsDuringImport));
            }
            else if (bObjectsWereSkipped)
            {
                APEnvironment.MessageService.Warning(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "NoErrorsDuringImportButSomeObjectsWereSkipped"), nameof(Strings.NoErrorsDuringImportButSomeObjectsWereSkipped));
            }
            else
            {
                if (APEnvironment.ObjectMgr.GetLastChange(APEnvironment.Engine.Projects.PrimaryProject.Handle) != dtLastChange)
                {
                    APEnvironment.MessageService.Information(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "NoErrorsDuringImport"), nameof(Strings.NoErrorsDuringImport));
                }
            }
        }


        /// <summary>
        /// Currently does nothing.
        /// </summary>
        public void AddedToUI()
        {
            // nothing to do here currently
        }

        /// <summary>
        /// No icon.
        /// </summary>
        public Icon SmallIcon
        {
            get { return null; }
        }

        /// <summary>
        /// Currently does nothing.
        /// </summary>
        public void RemovedFromUI()
        {
            // nothing to do here currently
        }

        /// <summary>
        /// Returns new standard category.
        /// </summary>
        public Guid Category
        {
            get { return ObjectCommandCategory.Guid; }
        }
        #endregion

        #region IBatchableCommand Members

        /// <summary>
        /// Get {"project", "import"}
        /// </summary>
        public string[] BatchCommand
        {
            get { return BATCH_COMMAND; }
        }

        /// <param name="reader">read xml archive a level above structured view</param>
        /// <returns>Structured view from Guid attribute or <c>null</c></returns>
        private static IStructuredView2 GetStructuredViewFromElement(XmlReader reader)
        {
            // GetAttribute returns null when the attribute is missing. The Guid constructor then
            // throws, and the catch turns that, or a badly formatted value, into null.
            string stGuid = reader.GetAttribute("Guid");
            try
            {
                Guid guid = new Guid(stGuid);
                return APEnvironment.ObjectMgr.GetStructuredView(APEnvironment.Engine.Projects.PrimaryProject.Handle, guid) as IStructuredView2;
            }
            catch
            {
                return null;
            }
        }
        #endregion

        #region private
        //readonly instead of const because of Guid.Parse()
        private static readonly string[] BATCH_COMMAND = new string[] { "project", "import" };
        private static readonly Guid GUID_XMLARCHIVEREADER = Guid.Parse("{0062BBB3-1CC2-4e64-B515-CAB76C9F7EBB}");
        private static readonly Guid GUID_COMPACTXMLARCHIVEREADER = Guid.Parse("{6F129F88-6420-403f-B776-7752427BD61F}");
        private class ProgressReporter
        {
            private string _stFileName;
            private bool _bObjectsWereSkipped;

            public ProgressReporter(string stFileName)
            {
                _stFileName = stFileName;
            }

            public bool ObjectsWereSkipped
            {
                get { return _bObjectsWereSkipped; }
            }

            public void HandleProgress(object sender, StructuredViewPasteNodeEventArgs e)
            {
                APEnvironment.MessageStorage.AddMessage(ExportImportMessageCategory.Singleton, new ImportProgressMessage(e.Name, _stFileName));

                // A per-node exception is logged here but does not set bHadErrors, so by itself it
                // does not produce the "errors" summary.
                if (e.Exception != null)
                {
                    APEnvironment.MessageStorage.AddMessage(ExportImportMessageCategory.Singleton, new ImportErrorMessage(e.Name, e.Exception));
                }
            }

            public void HandleConflict(object sender, StructuredViewPasteConflictEventArgs e)
            {
                string[] conflicts = new string[e.Conflicts.Length];
                for (int i = 0; i < conflicts.Length; i++)
                {
                    conflicts[i] = e.Conflicts[i].Name;
                }

                bool[] overwrite;
                // The prompt fills one overwrite flag per conflict, in the order of e.Conflicts.
                // Answering No cancels the paste.
                if (APEnvironment.MessageService.Prompt(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "PromptImportConflict"), conflicts, PromptChoice.YesNo, PromptResult.Yes, out overwrite, "PromptImportConflict", conflicts) == PromptResult.Yes)
                {
                    for (int i = 0; i < e.Conflicts.Length; i++)
                    {
                        // Index i of overwrite corresponds to e.Conflicts[i], because the names
                        // passed to the prompt were built in the same order.
                        e.SetOverwriteFlag(i, overwrite[i]);
                    }
                }
                else
                    e.Cancel = true;
            }

            public void HandleSkip(object sender, StructuredViewPasteSkipEventArgs e)
            {
                // An empty name list does not set the skipped flag, so the summary is not changed
                // by an empty skip event.
                if (e.ObjectNames.Length > 0)
                {
                    _bObjectsWereSkipped = true;

                    foreach (string stName in e.ObjectNames)
                    {
                        APEnvironment.MessageStorage.AddMessage(ExportImportMessageCategory.Singleton, new ImportSkipMessage(stName));
                    }
                }
            }
        }
        #endregion

        #region IHasContextlessName Members

        public string ContextlessName
        {
            get 
            {
                //obsolete Import
                return Name + " [Obsolete]";
            }
        }
        #endregion
    }
}
