namespace PELTELOR.ElreVia.ObjectCommands {
    
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.Commands;
    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Core.Messages;
    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.Core.OnlineHelp;
    
    using PELTELOR.ElreVia.FdtIntegration;
    using PELTELOR.ElreVia.ObjectManagerUtilities;
    using PELTELOR.ElreVia.Utilities;
    
    
    /// <summary>
    /// Exports an sv node subtree to a file or an archive
    /// </summary>
    [TypeGuid("{2B5CA59B-BA1D-457d-8F49-0016A3F0E4D7}")]
    [AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_export.htm")]
    [AssociatedOnlineHelpTopic("elrevia.chm::/Export_as_XML.htm")]
    [AssociatedOnlineHelpTopic("core.ObjectCommands.Objects.chm::/Export_as_XML....htm")] 
    public class ExportCommand : IStandardCommand2 {
        #region IStandardCommand

        /// <inherit />
        public string[] CreateBatchArguments() {
            // The batch default of "false" selects the interactive dialog path.
            return new string[] {
                "false"
            };
        }

        /// <inherit />
        public string[] CreateBatchArguments(bool bContextMenu) {
            return new string[] {
                "false"
            };
        }

        /// <inherit />
        public string ToolTipText {
            get { return Name; }
        }

        /// <inherit />
        public bool IsVisible(bool bContextMenu) {
            // The command is hidden in context menus.
            return !bContextMenu;
        }

        /// <inherit />
        public Icon LargeIcon {
            get { return SmallIcon; }
        }

        /// <inherit />
        public string Description {
            get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ExportDescription"); }
        }

        /// <inherit />
        public string Name {
            get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ExportName"); }
        }
                
        /// <inherit />
        public bool Enabled {
            get { 
                if(APEnvironment.Engine.Projects.PrimaryProject == null) {
                    return false;
                }
                IFdtIntegration3 fdtIntegration = APEnvironment.FdtIntegrationOrNull;
                if(fdtIntegration != null) {
                    IProject projectPrim = APEnvironment.Engine.Projects.PrimaryProject;
                    foreach(ISVNode svNode in APEnvironment.Engine.Projects.PrimaryProject.SelectedSVNodes) {
                        // The command is disabled as soon as any selected node reports explicit
                        // non-support for export. Any other answer, including a non-boolean one,
                        // still counts as enabled.
                        if(fdtIntegration.CheckFdtFeatureSupport(FdtFeature.Export, svNode.ObjectGuid, false, null) == bool.FalseString) {
                            return false;
                        }
                    }
                }
                return true; 
            }
        }
        
        /// <inherit />
        public void ExecuteBatch(string[] arguments) {
            if (arguments == null) {
                throw new ArgumentNullException("arguments");
            }
            if (arguments.Length < 1) {
                throw new BatchTooFewArgumentsException(BatchCommand, arguments.Length, 1);
            } else if (arguments.Length > 1) {
                throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 1);
            }

            if (APEnvironment.Engine.Frame == null) {
                throw new BatchInteractiveException(BatchCommand);
            }

            // Save current profile which is still active at this point:
            Profile profileToUse = APEnvironment.Profile;
            string stProfileToUseName = APEnvironment.ProfileName;
            if(APEnvironment.Engine.Projects.PrimaryProject != null) {
                APEnvironment.ObjectMgr.GetProfile(APEnvironment.Engine.Projects.PrimaryProject.Handle, out profileToUse, out stProfileToUseName);
            }


            // Read the first argument for OneFilePerSubtree flag
            bool bOneFilePerSubtree;
            try {
                bOneFilePerSubtree = bool.Parse(arguments[0]);
            } catch {
                throw new BatchWrongArgumentTypeException(BatchCommand, 0, "bool");
            }

            ICollection<ISVNode> svNodes;
            bool bOneFilePerSubtreeSettings;
            string stDestination;
            // The batch argument "true" skips the export dialog and uses the current selection
            // with one file per subtree. A folder browser is still shown, so a frame is required
            // in both modes.
            if (bOneFilePerSubtree) {
                // Non-Interactive
                IProject primaryProject = APEnvironment.Engine.Projects.PrimaryProject;
                Debug.Assert(primaryProject != null);

                svNodes = primaryProject.SelectedSVNodes;
                bOneFilePerSubtreeSettings = true;
            } else {
                // Interactive
                ExportDialog dialog = new ExportDialog();
                if(dialog.ShowDialog(APEnvironment.FrameForm) == DialogResult.OK) {
                    svNodes = dialog.SelectedSVNodes;
                    bOneFilePerSubtreeSettings = dialog.OneFilePerSubtree;
                    profileToUse = dialog.Profile;
                    stProfileToUseName = dialog.ProfileName;
                } else {
                    return;
                }
            }
            if(svNodes.Count == 0) {
                return;
            }

            //
            // Select target folder/file
            //
            bool bFileAlreadyExists = false;
            if(bOneFilePerSubtreeSettings) {
                FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
                folderBrowserDialog.Description = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ExportFolderBrowserDialogDescription");
                folderBrowserDialog.ShowNewFolderButton = true;
                if(folderBrowserDialog.ShowDialog(APEnvironment.FrameForm) == DialogResult.OK) {
                    stDestination = folderBrowserDialog.SelectedPath;
                } else {
                    return;
                }
            } else {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.DefaultExt = "export";
                saveFileDialog.Filter = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ExportFilter");
                saveFileDialog.Title = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ExportTitle");
                // The suggested file name is the project path with its extension changed to
                // ".export", placed in the project's folder.
                string stFileName = Path.ChangeExtension(APEnvironment.Engine.Projects.PrimaryProject.Path, ".export");
                saveFileDialog.FileName = Path.GetFileName(stFileName);
                saveFileDialog.InitialDirectory = Path.GetDirectoryName(stFileName);
                saveFileDialog.OverwritePrompt = true;
                if(saveFileDialog.ShowDialog(APEnvironment.FrameForm) == DialogResult.OK) {
                    stDestination = saveFileDialog.FileName;
                    // The save dialog has already asked about overwriting, so a later overwrite
                    // prompt in DoExport is suppressed for this file.
                    if(AuthFile.Exists(stDestination)) {
                        bFileAlreadyExists = true;
                    }
                } else {
                    return;
                }
            }
            
            //
            // Determine profile to use for exported XML
            //
            Debug.Assert(APEnvironment.Engine.Projects.PrimaryProject != null);
            Profile originalProfile;
            string stOriginalProfileName;
            APEnvironment.Engine.Projects.PrimaryProject.GetProfile(out originalProfile, out stOriginalProfileName);
            // When the chosen profile equals the project's own profile, null is passed on, so the
            // export serializes without an explicit profile.
            if(Equals(originalProfile, profileToUse)) {
                profileToUse = null;
                stOriginalProfileName = null;
            }

            Profile informationalProfile = null;
            try {
                if(profileToUse != null) {
                    // If the selected profile happens to be an informational profile we can avoid the profile extension dialog.
                    // Note that technically this is not always possible, when the project has objects of types that can be serialized
                    // solely by a special serialization dll, which is provided by the missing profile but not by the informational one.
                    informationalProfile = ComponentManager.Singleton.InformationalProfileList.GetProfile(stProfileToUseName);
                }
            } catch {
            }
            string extProfilePathToRemove = String.Empty;
            if (informationalProfile != null) {
                // Types that the informational profile cannot serialize trigger the profile
                // extension dialog. Success switches to a generated profile file, which is deleted
                // once the export has finished.
                IEnumerable<Guid> missingTypes = APEnvironment.ObjectMgr.GetUnserializableTypes(
                    APEnvironment.Engine.Projects.PrimaryProject.Handle, informationalProfile);

                IProfileExtensionService2 extensionService = APEnvironment.CreateProfileExtensionService();
                if (missingTypes != null && missingTypes.Any() && extensionService != null) {
                    IEnumerable<MissingTypeInformation2> missingTypeInfos = extensionService.GetMissingTypeInformation(missingTypes);
                    if (missingTypeInfos != null && missingTypeInfos.Any()) {
                        IProfileExtensionDialog2 extensionDialog = APEnvironment.CreateProfileExtensionDialog();
                        extensionDialog.Initalize(informationalProfile, stProfileToUseName, missingTypeInfos);
                        extensionDialog.Execute();

                        if (extensionDialog.Result == ProfileExtensionResult.Success) {
                            profileToUse = Profile.FromFile(extensionDialog.ProfileToUse);
                            extProfilePathToRemove = extensionDialog.ProfileToUse;
                            stProfileToUseName = Path.GetFileName(extensionDialog.ProfileToUse);
                        }
                        else if (extensionDialog.Result == ProfileExtensionResult.UseInformationalProfile) {
                            stProfileToUseName = Path.GetFileName(extensionDialog.ProfileToUse);
                            profileToUse = ComponentManager.Singleton.InformationalProfileList.GetProfile(stProfileToUseName);
                        }
                        else if (extensionDialog.Result == ProfileExtensionResult.Cancel) {
                            // Cancelling the extension dialog aborts before anything is written.
                            return;
                        }
                    }
                }
            }

            IArchiveReporter archiveReporter = new ArchiveReporter();
            // Perform the export:
            PerformExport(
                svNodes, 
                bOneFilePerSubtreeSettings,
                stDestination, 
                profileToUse, 
                stProfileToUseName, 
                archiveReporter,
                ErrorHandling.LogError | ErrorHandling.MessageService,
                bFileAlreadyExists);

            // Removes the temporary extended profile that the dialog produced. A failed delete is
            // ignored because the export itself has already completed.
            if (!string.IsNullOrEmpty(extProfilePathToRemove) && AuthFile.Exists(extProfilePathToRemove)) {
                try {
                    AuthFile.Delete(extProfilePathToRemove);
                } catch {
                    // Ignoring exceptions here 
                }
            }
        }

        #endregion
        #region Static Methods
        
        /// <summary>
        /// Perform an export.
        /// </summary>
        /// <param name="svNodes">Sub tree which should be exported</param>
        /// <param name="bOneFilePerSubtree"></param>
        /// <param name="stDestination">Export target</param>
        /// <param name="profile">Serialization profile to use, may be null</param>
        /// <param name="stProfileName">Serialization profile name to use, name of component tree node for profile. This name will be the
        /// name written in the export archive and is used to load this profile into the same object manager the XML is imported to.</param>
        /// <param name="archiveReporter"></param>
        /// <param name="errorHandling"></param>
        internal static void PerformExport(
            ICollection<ISVNode> svNodes,
            bool bOneFilePerSubtree, 
            string stDestination,
            Profile profile, 
            string stProfileName,
            IArchiveReporter archiveReporter,
            ErrorHandling errorHandling,
            bool bOverwriteFileAlreadyPermitted = false) {
            
            //
            // Remove unimportable objects (e.g. external objects from plugins without export functionality)
            //
            svNodes = RemoveDTMs(svNodes);
            if(svNodes == null || svNodes.Count == 0) {
                return;
            }

            // Finish is called in the finally block below, so the progress operation ends even if
            // the export throws.
            IProgressCallback callback = APEnvironment.Engine.StartLengthyOperation();
            Debug.Assert(callback != null);
            callback.Abortable = true;
            callback.NextTask(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ExportTask"), svNodes.Count, APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ExportUnit"));

            // Clear the message store.
            APEnvironment.MessageStorage.ClearMessages(ExportImportMessageCategory.Singleton);

            //
            // Remove transient nodes from node collection
            //
            svNodes = RemoveTransientNodes(svNodes);

            //
            // Add hidden child svNodes
            //
            svNodes = AddHiddenNodes(svNodes);

            //
            // Perform the actual export
            //
            try {
                if(bOneFilePerSubtree) {
                    // Export to folder
                    ExportToFolder(svNodes, stDestination, profile, stProfileName, callback, archiveReporter, errorHandling);
                } else {
                    // Export to file
                    ExportToFile(svNodes, stDestination, profile, stProfileName, callback, archiveReporter, errorHandling, bOverwriteFileAlreadyPermitted);
                }
            } finally {
                if(callback != null) {
                    callback.Finish();
                }
            }
        }

        /// <summary>
        /// Removes all external objects which do not support OEM export functionality.
        /// </summary>
        /// <param name="svNodes">Objects to be checked.</param>
        /// <returns>Copy of the given collection without the external objects.</returns>
        private static ICollection<ISVNode> RemoveDTMs(ICollection<ISVNode> svNodes) {
            IFdtIntegration3 service = APEnvironment.FdtIntegrationOrNull;
            if(service != null) {
                LList<ISVNode> newNodes = new LList<ISVNode>();
                foreach(ISVNode node in svNodes) {
                    // In this method the node is kept only on an explicit "True" answer, which is
                    // stricter than the check in Enabled.
                    if(service.CheckFdtFeatureSupport(FdtFeature.Export, node.ObjectGuid, true, null) == bool.TrueString) {
                        newNodes.Add(node);
                    }
                }
                svNodes = newNodes.ToArray();
            }
            return svNodes;
        }

        /// <summary>
        /// Adds all nodes contained by a node.
        /// </summary>
        /// <param name="svNodes"></param>
        /// <returns>Copy of the given collection with the possibly additional child nodes.</returns>
        private static ICollection<ISVNode> AddHiddenNodes(ICollection<ISVNode> svNodes) {
            // Keyed by object GUID, so a hidden child that is also selected appears only once.
            // Hidden children pull in their whole subtree, and dictionary order decides the final
            // node order.
            LDictionary<Guid, ISVNode> dict = new LDictionary<Guid, ISVNode>();
            foreach(ISVNode svNode in svNodes) {
                dict[svNode.ObjectGuid] = svNode;
                if(svNode.Children != null) {
                    foreach(ISVNode childSVNode in svNode.Children) {
                        // A child is hidden either by implementing IHiddenObject or by any
                        // registered adorner marking it hidden.
                        if(typeof(IHiddenObject).IsAssignableFrom(childSVNode.ObjectType) 
                            || APEnvironment.HiddenObjectAdorners.Any(hoa => hoa.ShouldBeHidden(childSVNode.ProjectHandle, childSVNode.ObjectGuid))) {
                            CollectAllNodes(childSVNode, dict);
                        }
                    }
                }
            }
            return dict.Values;
        }

        private static void CollectAllNodes(ISVNode svNode, IDictionary<Guid, ISVNode> dict) {
            dict[svNode.ObjectGuid] = svNode;
            if(svNode.Children != null) {
                foreach(ISVNode childSVNode in svNode.Children) {
                    CollectAllNodes(childSVNode, dict);
                }
            }
        }

        /// <summary>
        /// Removes all transient objects from node collection.
        /// </summary>
        /// <param name="svNodes"></param>
        /// <returns></returns>
        private static ICollection<ISVNode> RemoveTransientNodes(ICollection<ISVNode> svNodes) {
            Debug.Assert(svNodes != null);
            LList<ISVNode> newNodes = new LList<ISVNode>();
            foreach(ISVNode svNode in svNodes) {
                if(!ObjectCommandHelper.IsTransientNode(svNode)) {
                    newNodes.Add(svNode);
                }
            }
            return newNodes;
        }

        /// <summary>
        /// Export selected sv node to a folder.
        /// </summary>
        /// <param name="svNodes">sv nodes to export (these must not be transient object svs)</param>
        /// <param name="stFolder">Folder to wich the subtrees are exported</param>
        /// <param name="profile">Profile to use for the serialization of the subtrees</param>
        /// <param name="stProfileName">Name of component tree node for profile</param>
        /// <param name="callback"></param>
        /// <param name="archiveReporter"></param>
        /// <param name="errorHandling"></param>
        private static void ExportToFolder(IEnumerable<ISVNode> svNodes, string stFolder, Profile profile, string stProfileName, IProgressCallback callback, IArchiveReporter archiveReporter, ErrorHandling errorHandling) {
            Debug.Assert(svNodes != null);

            LDictionary<Guid, Subtree> dictSubtrees = new LDictionary<Guid, Subtree>();
            LHashSet<Guid> hashSVNodeGUIDs = new LHashSet<Guid>();
            LQueue<ISVNode> queueSVNodes = new LQueue<ISVNode>(svNodes);
            Exception exception = null;

            // Fill guid set
            foreach(ISVNode svNode in svNodes) {
                hashSVNodeGUIDs.Add(svNode.ObjectGuid);
            }

            // Determine nearest ancestor of each node to export and add to hash of 
            // subtrees
            while(queueSVNodes.Count > 0) {
                ISVNode svNodeToExport = queueSVNodes.Dequeue();
                ISVNode svNodeAncestor = svNodeToExport;
                // Climbs to the highest ancestor that is itself selected, stopping at the first
                // unselected parent. Example: with A, A/B and A/B/C selected, all three end up in
                // A's subtree, but if only A and A/B/C are selected, C becomes the root of its own
                // file.
                while(svNodeAncestor.Parent != null && hashSVNodeGUIDs.Contains(svNodeAncestor.Parent.ObjectGuid)) {
                    svNodeAncestor = svNodeAncestor.Parent;
                }

                Subtree subtree;
                dictSubtrees.TryGetValue(svNodeAncestor.ObjectGuid, out subtree);
                if(subtree == null) {
                    // The file name is the dotted full name of the subtree root plus ".export".
                    // Two roots with the same dotted name would therefore target the same file.
                    string stFile = APEnvironment.ObjectMgr.GetDottedFullName(svNodeAncestor.ProjectHandle, svNodeAncestor.ObjectGuid)
                        + ".export";
                    stFile = Path.Combine(stFolder, stFile);
                    subtree = new Subtree(svNodeAncestor.ObjectGuid, stFile);
                    dictSubtrees[svNodeAncestor.ObjectGuid] = subtree;
                }
                Debug.Assert(subtree != null);
                subtree.AddSVNode(svNodeToExport);
            }
            
            // Export every subtree
            foreach(Subtree subtree in dictSubtrees.Values) {
                try {
                    DoExport(subtree.SVNodes, subtree.FileName, profile, stProfileName, callback, true, archiveReporter);
                } catch(CancelledByUserException cancexc) {
                    // SVNodes[0] is always present here, because a Subtree is created only
                    // together with its first node.
                    if(errorHandling.HasFlag(ErrorHandling.LogError)) {
                        APEnvironment.MessageStorage.AddMessage(ExportImportMessageCategory.Singleton, new ExportErrorMessage(subtree.SVNodes[0].ProjectHandle, subtree.SVNodes[0].ObjectGuid, cancexc, stProfileName));
                    }
                    exception = cancexc;
                    break;
                } catch(Exception ex) {
                    if(errorHandling.HasFlag(ErrorHandling.LogError)) {
                        APEnvironment.MessageStorage.AddMessage(ExportImportMessageCategory.Singleton, new ExportErrorMessage(subtree.SVNodes[0].ProjectHandle, subtree.SVNodes[0].ObjectGuid, ex, stProfileName));
                    }
                    exception = ex;
                }
            }
            HandleErrors(errorHandling, exception);
        }

        /// <summary>
        /// With MessageService set, the user always gets either a warning or a success note. The
        /// exception is rethrown only when Rethrow is set; otherwise the caller never sees it.
        /// </summary>
        private static void HandleErrors(ErrorHandling errorHandling, Exception exception) {
            if(errorHandling.HasFlag(ErrorHandling.MessageService)) {
                if(exception != null) {
                    APEnvironment.MessageService.Warning(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ErrorsDuringExport"), "ErrorsDuringExport", exception);
                } else {
                    APEnvironment.MessageService.Information(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "NoErrorsDuringExport"), "NoErrorsDuringExport");
                }
            }
            if(exception != null && errorHandling.HasFlag(ErrorHandling.Rethrow)) {
                throw exception;
            }
        }
        
        /// <summary>
        /// Creates an archive for the given nodes
        /// </summary>
        /// <param name="svNodes">Contains all nodes to export into an archive. Note that '/Profile' and '/Library manager' must contained as well.</param>
        /// <param name="stFile">Target file to export to</param>
        /// <param name="profile">Profile used to serialize the most important subtree, may be null</param>
        /// <param name="stProfileName">Name of component tree node for profile</param>
        /// <param name="callback"></param>
        /// <param name="archiveReporter"></param>
        /// <param name="errorHandling"></param>
        /// <param name="bOverwriteFileAlreadyPermitted"></param>
        private static void ExportToFile(IEnumerable<ISVNode> svNodes, string stFile, Profile profile, string stProfileName, IProgressCallback callback, IArchiveReporter archiveReporter, ErrorHandling errorHandling, bool bOverwriteFileAlreadyPermitted) {
            Debug.Assert(svNodes != null);
            
            //
            // Find shared ancestors and add them to the list of nodes to export
            //
            LHashSet<Guid> hashSVNodeGuids = new LHashSet<Guid>();
            foreach(ISVNode svNode in svNodes) {
                hashSVNodeGuids.Add(svNode.ObjectGuid);
            }
            
            LDictionary<Guid, ISVNode> dictAdditionalSVNodes = new LDictionary<Guid, ISVNode>();
            // For each node, walks all the way to the root while remembering the highest selected
            // ancestor. A second walk then adds every unselected node between the node and that
            // ancestor, so the exported nodes form one connected tree. Example: with A and A/B/C
            // selected, B is added.
            foreach(ISVNode svNode in svNodes) {
                ISVNode svNodeToExport = svNode;
                if(svNodeToExport.Parent != null) {
                    ISVNode svNodeNearestAncestor = null;
                    while(svNodeToExport.Parent != null) {
                        svNodeToExport = svNodeToExport.Parent;
                        if(hashSVNodeGuids.Contains(svNodeToExport.ObjectGuid)) {
                            svNodeNearestAncestor = svNodeToExport;
                        }
                    }
                    if(svNodeNearestAncestor != null) {
                        svNodeToExport = svNode;
                        // This loop ends because the nearest ancestor was found on the parent
                        // chain of the same node.
                        while(svNodeToExport.Parent != svNodeNearestAncestor) {
                            svNodeToExport = svNodeToExport.Parent;
                            if(!hashSVNodeGuids.Contains(svNodeToExport.ObjectGuid)) {
                                dictAdditionalSVNodes[svNodeToExport.ObjectGuid] = svNodeToExport;
                            }
                        }
                    }
                }
            }

            //
            // Notify every external module of the additional nodes
            //
            foreach(ISVNode svNode in dictAdditionalSVNodes.Values) {
                IMetaObjectStub objectStub = APEnvironment.ObjectMgr.GetMetaObjectStub(svNode.ProjectHandle, svNode.ObjectGuid);
                Debug.Assert(objectStub != null);
                APEnvironment.MessageStorage.AddMessage(ExportImportMessageCategory.Singleton, new ExportExtensionMessage(objectStub));
            }

            LList<ISVNode> allSVNodes = new LList<ISVNode>();
            allSVNodes.AddRange(svNodes);
            allSVNodes.AddRange(dictAdditionalSVNodes.Values);

            //
            // Do the export
            //
            Exception exception = null;
            try {
                DoExport(allSVNodes, stFile, profile, stProfileName, callback, false, archiveReporter, bOverwriteFileAlreadyPermitted);
            } catch(Exception ex) {
                if(errorHandling.HasFlag(ErrorHandling.LogError)) {
                    // A failure in single-file mode has no single node to point at, so it is
                    // logged with handle -1 and an empty GUID.
                    APEnvironment.MessageStorage.AddMessage(ExportImportMessageCategory.Singleton, new ExportErrorMessage(-1, Guid.Empty, ex, stProfileName));
                }
                exception = ex;
            }
            HandleErrors(errorHandling, exception);
        }

        /// <summary>
        /// Perform the actual export.
        /// </summary>
        /// <param name="svNodes"></param>
        /// <param name="stFileName"></param>
        /// <param name="profile"></param>
        /// <param name="stProfileName">Name of component tree node for profile</param>
        /// <param name="callback"></param>
        /// <param name="bAllowCancellationIfFileAlreadyExisting"></param>
        /// <param name="archiveReporter"></param>
        /// <param name="bOverwriteFileAlreadyPermitted"></param>
        /// <exception cref="CancelledByUserException">Export was canceled (either by user choice or by callback).</exception>
        private static void DoExport(IList<ISVNode> svNodes, string stFileName, Profile profile, string stProfileName, IProgressCallback callback, bool bAllowCancellationIfFileAlreadyExisting, IArchiveReporter archiveReporter, bool bOverwriteFileAlreadyPermitted = false) {
            // The existing-file prompt only offers Cancel when several files are written, so one
            // subtree can be skipped or the whole run stopped. A single archive gets only Yes or
            // No, and No leaves the old file in place.
            if(!bOverwriteFileAlreadyPermitted && AuthFile.Exists(stFileName)) {
                PromptChoice choice = bAllowCancellationIfFileAlreadyExisting ?
                    PromptChoice.YesNoCancel : PromptChoice.YesNo;
                switch(APEnvironment.MessageService.Prompt(
                        String.Format(CultureInfo.CurrentCulture, Strings.ExportFileAlreadyExisting, stFileName),
                        choice, PromptResult.Yes, "ExportFileAlreadyExisting", stFileName)) {
                    case PromptResult.Yes:
                        break;
                    case PromptResult.No:
                        // The existing file is only touched (its time updated) and left unwritten
                        // when the user answers No.
                        File.SetLastWriteTime(stFileName, DateTime.Now); // just to touch the fine (update date and time) since this is checked during project commit
                        return;
                    case PromptResult.Cancel:
                    default:
                        throw new CancelledByUserException();
                }
            }

            Debug.Assert(svNodes != null);
            if(svNodes.Count == 0) {
                return;
            }

            LList<ISVNode> svNodesToExportLeft = new LList<ISVNode>(svNodes);
            LDictionary<Guid, ISVNode[]> dictSubTrees = new LDictionary<Guid, ISVNode[]>();
            // Groups nodes by structured view. Each pass takes the view of the first pending node
            // and moves every node sharing it into one group, so the list shrinks by at least one
            // node per pass.
            while(svNodesToExportLeft.Count > 0) {
                IStructuredView structView = svNodesToExportLeft[0].StructuredView;
                LList<ISVNode> sameSVList = new LList<ISVNode>();
                for (int i = 0; i < svNodesToExportLeft.Count; i++) {
                    if(svNodesToExportLeft[i].StructuredView == structView) {
                        sameSVList.Add(svNodesToExportLeft[i]);
                        // The index is decremented after RemoveAt so the element that slid into
                        // slot i is not skipped.
                        svNodesToExportLeft.RemoveAt(i);
                        i--;
                    }
                }
                if (structView is IStructuredView2) {
                    dictSubTrees[structView.StructuredViewGuid] = sameSVList.ToArray();
                }
            }

            // Now serialize every structview we need to.
            using(Stream stream = AuthFile.Create(stFileName)) {
                ProgressReporter progressReporter = new ProgressReporter(callback, stFileName);
                WriteUTF8("<ExportFile>" + Environment.NewLine, stream);
                foreach(Guid structViewGuid in dictSubTrees.Keys) {
                    ISVNode[] svNodesToExport = dictSubTrees[structViewGuid];
                    // The first node is always present, because only non-empty groups are stored.
                    IStructuredView2 structView = svNodesToExport[0].StructuredView as IStructuredView2;
                    if(structView != null) {
                        WriteUTF8("  <StructuredView Guid=\"" + structViewGuid.ToString("B") + "\">" + Environment.NewLine, stream);
                        // Only the IStructuredView4 path passes the profile, profile name and
                        // archive reporter on. Older views serialize without them, so the chosen
                        // profile has no effect on those views.
                        if (structView is IStructuredView4) {
                            ((IStructuredView4)structView).CopyToStream(svNodesToExport, stream, GUID_COMPACTXMLARCHIVEWRITER, profile, stProfileName, false, new StructuredViewCopyNodeEventHandler(progressReporter.HandleProgress), archiveReporter);
                        }
                        else {
                            structView.CopyToStream(svNodesToExport, stream, GUID_COMPACTXMLARCHIVEWRITER, false, new StructuredViewCopyNodeEventHandler(progressReporter.HandleProgress));
                        }
                        WriteUTF8("  </StructuredView>" + Environment.NewLine, stream);
                    }
                }
                WriteUTF8("</ExportFile>" + Environment.NewLine, stream);
            }
        }

        #endregion
        #region Helper Classes
        
        /// <summary>
        /// Helper class for grouping nodes by hierarchy (one .export file per subtree in case of OneFilePerSubtree export setting) before exporting
        /// </summary>
        private class Subtree {
            private Guid _rootObjectGuid;
            private string _stFileName;
            private LList<ISVNode> _svNodes = new LList<ISVNode>();
            
            /// <summary>
            /// Creates a new subtree.
            /// </summary>
            /// <param name="rootObjectGuid">Root node of subtree</param>
            /// <param name="stFileName">Filename of results file, usually the dotted full name of the root object is used here.</param>
            public Subtree(Guid rootObjectGuid, string stFileName) {
                this._rootObjectGuid = rootObjectGuid;
                this._stFileName = stFileName;
            }
            
            /// <summary>
            /// Adds a new node to the subtree
            /// </summary>
            /// <param name="svNode">Sv node to be added</param>
            public void AddSVNode(ISVNode svNode) {
                this._svNodes.Add(svNode);
            }
            
            /// <summary>
            /// The nodes of the subtree.
            /// </summary>
            public IList<ISVNode> SVNodes {
                get { return this._svNodes; }
            }
            
            /// <summary>
            /// Get the file name (including the path) where the export archive shall be written to.
            /// </summary>
            public string FileName {
                get { return this._stFileName; }
            }
        }

        private class ProgressReporter {
            private IProgressCallback _callback;
            private string _stFileName;

            public ProgressReporter(IProgressCallback callback, string stFileName) {
                _callback = callback;
                _stFileName = stFileName;
            }

            public void HandleProgress(object sender, StructuredViewCopyNodeEventArgs e) {
                // Throwing from the progress handler is how an abort request stops serialization.
                // The exception leaves CopyToStream and DoExport as CancelledByUserException.
                _callback.TaskProgress(e.SVNode.Name);
                APEnvironment.MessageStorage.AddMessage(ExportImportMessageCategory.Singleton,
                    new ExportProgressMessage(e.SVNode.ProjectHandle, e.SVNode.ObjectGuid, _stFileName));
                if(_callback.Aborting) {
                    throw new CancelledByUserException();
                }
            }
        }
        #endregion

        #region IStandardCommand Member

        public Icon SmallIcon {
            get { return null; }
        }

        #endregion
        #region ICommand Members

        /// <summary>
        /// Here the removing e.g. event handlers from the command, is performed, if the command is remvoved.
        /// </summary>
        /// 
        /// <seealso cref=	"IContextMenuCommand.AddedToUI"/>
        public void RemovedFromUI() {}

        #endregion
        #region IStandardCommand2 Member

        public Guid Category {
            get { return ObjectCommandCategory.Guid; }
        }

        #endregion

        #region Fields

        private static readonly string[] BATCH_COMMAND = new string[] { "project", "export" };
        private static readonly Guid GUID_COMPACTXMLARCHIVEWRITER = new Guid("{47B44770-18B8-4f47-92CC-AD8DD6B5B1B9}");

        #endregion
        #region Properties

        /// <inherit />
        public string[] BatchCommand {
            get { return BATCH_COMMAND; }
        }

        #endregion
        #region Private Methods

        private static void WriteUTF8(string stText, Stream stream) {
            // Written as UTF-8 without a BOM, because GetBytes emits no preamble.
            byte[] rgBytes = System.Text.Encoding.UTF8.GetBytes(stText);
            stream.Write(rgBytes, 0, rgBytes.Length);
        }

        #endregion

        #region IContextMenuCommand Member

        /// <summary>
        /// This method is called from the UI after this command is added to the UI. An example usage would be a commendUI that wants to update visual representation of a command (e.g. check state) and wants to connect an event handler to visual changes in the command.
        /// </summary>
        /// 
        /// <seealso cref=	"IContextMenuCommand.RemovedFromUI"/>
        public void AddedToUI() {
        }

        #endregion
    }
}
