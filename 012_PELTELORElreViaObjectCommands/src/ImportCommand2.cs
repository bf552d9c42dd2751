/*
 * Implements the "project import2" command, which lets the user pick export files, reads the
 * objects stored in them and pastes the chosen objects into the primary project. ExecuteBatch
 * drives the whole flow. ReadEntries turns each StructuredView element of every file into object
 * stream entries, and CheckForMissingAddOns may run an add-on install command for types that
 * cannot be resolved. A modeless ImportDialog then runs inside a message-pump loop, and DoImport
 * pastes the selected entries plus their dependencies. ProgressReporter turns paste events into
 * messages, and ReportFinish summarizes the result. The _bDialogOpen field ties the dialog's
 * lifetime to Enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;

using System.ComponentModel;

using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Compatibility;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Views;

using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Controls.Common;

using static System.Globalization.CultureInfo;
using System.Drawing;
using PELTELOR.ElreVia.Controls;
using System.Xml;
using ELREVIA.InstallerIntegration.RequiredAddOns;
using ELREVIA.InstallerIntegration;

namespace PELTELOR.ElreVia.ObjectCommands
{
	#region ImportCommand2
	/// <summary>
	/// Standard command offered in menus and as a batch command; it is disabled while its own
	/// import dialog is open.
	/// </summary>
	[TypeGuid("{10D76368-2418-4935-B52E-4EEA72CEDBE8}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_import.htm")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/Import.htm")]
	[AssociatedOnlineHelpTopic("core.ObjectCommands.Objects.chm::/Import....htm")]
	public class ImportCommand2 : IStandardCommand
	{
		/// <summary>
		/// Command that CheckForMissingAddOns prepares and executes through ICommandManager3 once
		/// the missing add-ons have been resolved.
		/// </summary>
		private readonly Guid _guidInstallRequiredAddOnsCommand = new Guid("{4A7684A8-E0F8-4B99-92A5-0CDEA133BC87}");

		private static readonly Guid GUID_DUMMYSTRUCTUREDVIEW = new Guid("{7FFAC5A5-01DA-42c4-96F5-5ADE0CF8E158}");
		/// <summary>
		/// Archive readers tried in this order by ReadFromObjectStream: the compact reader first,
		/// then the plain XML reader as a fallback.
		/// </summary>
		private static readonly Guid GUID_COMPACTXMLARCHIVEREADER = new Guid("{6F129F88-6420-403F-B776-7752427BD61F}");
		private static readonly Guid GUID_XMLARCHIVEREADER = new Guid("{0062BBB3-1CC2-4e64-B515-CAB76C9F7EBB}");
		private static readonly Guid GUID_COMPACTXMLARCHIVEWRITER = new Guid("{47B44770-18B8-4F47-92CC-AD8DD6B5B1B9}");

		#region ProgressReporter

		/// <summary>
		/// Default reporter that DoImport uses when the caller supplies none; it writes paste
		/// events into the export/import message category and asks the user about name conflicts.
		/// </summary>
		private class ProgressReporter : INativeImportProgressReporter
		{
			public void HandleProgress(object sender, StructuredViewPasteNodeEventArgs e)
			{
				// Every reported node gets a progress message, and an error message is added as
				// well when the node carries an exception.
				APEnvironment.MessageStorage.AddMessage(ExportImportMessageCategory.Singleton, new ImportProgressMessage(e.Name));
				if (e.Exception != null)
				{
					APEnvironment.MessageStorage.AddMessage(ExportImportMessageCategory.Singleton, new ImportErrorMessage(e.Name, e.Exception));
				}
			}

			public void HandleConflict(object sender, StructuredViewPasteConflictEventArgs e)
			{
				// Names are collected in the same order as e.Conflicts, so overwrite[i] from the
				// prompt maps back to conflict i.
				String[] names = new String[e.Conflicts.Length];
				for (Int32 i = 0; i < names.Length; i++)
					names[i] = e.Conflicts[i].Name;

				Boolean[] overwrite;
				// Answering Yes applies the per-name overwrite choices; answering No cancels the
				// whole paste rather than skipping single objects.
				if (APEnvironment.MessageService.Prompt(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "PromptImportConflict"), names, PromptChoice.YesNo, PromptResult.Yes, out overwrite, "PromptImportConflict", names) == PromptResult.Yes)
				{
					for (Int32 i = 0; i < e.Conflicts.Length; i++)
						e.SetOverwriteFlag(i, overwrite[i]);
				}
				else
					e.Cancel = true;
			}

			public void HandleSkip(object sender, StructuredViewPasteSkipEventArgs e)
			{
				// Adds one skip message per skipped name; an empty array adds nothing.
				if (e.ObjectNames.Length != 0)
					foreach (var sSkippedObject in e.ObjectNames)
					{
						APEnvironment.MessageStorage.AddMessage(ExportImportMessageCategory.Singleton, new ImportSkipMessage(sSkippedObject));
					}
			}
		}

		#endregion

		// user32's WaitMessage has no Linux counterpart; the host layer gives it a managed body.
		private static bool WaitMessage() => PInvoke.User32.WaitMessage();

		/// <summary>
		/// Maps the import result to a final message box. Plain Success shows nothing, Failed and
		/// skipped objects show warnings, and a changed project shows an information message.
		/// </summary>
		public static void ReportFinish(NativeXmlImportResult result)
		{
			switch(result)
			{
				case NativeXmlImportResult.Success:
					/* do nothing */
					break;

				case NativeXmlImportResult.Failed:
					APEnvironment.MessageService.Warning(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ErrorsDuringImport"), "ErrorsDuringImport");
					break;

				case NativeXmlImportResult.SuccessButSkippedObjects:
					APEnvironment.MessageService.Warning(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "NoErrorsDuringImportButSomeObjectsWereSkipped"), "NoErrorsDuringImportButSomeObjectsWereSkipped");
					break;

				case NativeXmlImportResult.Success_ChangesInSrcProject:
					APEnvironment.MessageService.Information(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "NoErrorsDuringImport"), "NoErrorsDuringImport");
					break;
			}
		}
		
		#region IStandardCommand

		#region IStandardCommand
		/// <summary>
		/// No batch arguments are produced, which matches ExecuteBatch rejecting any arguments.
		/// </summary>
		public String[] CreateBatchArguments()
		{
			return new String[0];
		}

		public void AddedToUI() { }
		public void RemovedFromUI() { }
		#endregion

		#region ICommand
		public Guid Category
		{
			get { return ObjectCommandCategory.Guid; }
		}

		public String Name
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ImportName");
			}
		}

		public String Description
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ImportDescription");
			}
		}

		public String ToolTipText
		{
			get { return Name; }
		}

		public Icon SmallIcon
		{
			get { return null; }
		}

		public Icon LargeIcon
		{
			get { return SmallIcon; }
		}

		/// <summary>
		/// True from the moment the import dialog is shown until it closes, so Enabled blocks a
		/// second run while the message loop is still pumping.
		/// </summary>
		private bool _bDialogOpen;

		public Boolean Enabled
		{
			get
			{
				return APEnvironment.Engine.Projects.PrimaryProject != null && !_bDialogOpen;
			}
		}

		public Boolean IsVisible(Boolean bContextMenu)
		{
			// Offered only outside context menus.
			return !bContextMenu;
		}
		#endregion

		#region IBatchCommand
		private static readonly String[] BATCH_COMMAND = new String[] { "project", "import2" };

		public String[] BatchCommand
		{
			get { return BATCH_COMMAND; }
		}

		/// <summary>
		/// Returns the first view that implements the navigator interface, or null when there is no
		/// frame or no such view.
		/// </summary>
		private NavigatorControl.INavigatorControl FindNagivator()
		{
			IView[] views = APEnvironment.Engine.Frame?.GetViews();
			if (views != null)
			{
				foreach (IView view in views)
				{
					NavigatorControl.INavigatorControl navigator = view as NavigatorControl.INavigatorControl;
					if (navigator != null) return navigator;
				}
			}
			return null;
		}


		public void ExecuteBatch(String[] arguments)
		{
			if (arguments == null)
				throw new ArgumentNullException("arguments");
			if (arguments.Length != 0)
				throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);

			// The command needs dialogs, so it fails when there is no interactive frame; with no
			// primary project it returns silently.
			if (APEnvironment.Engine.Frame == null)
				throw new BatchInteractiveException(BatchCommand);

			IProject project = APEnvironment.Engine.Projects.PrimaryProject;
			if (project == null)
				return;

			OpenFileDialog dlg = new OpenFileDialog();

			dlg.DefaultExt = "export";
			dlg.Filter = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ImportFilter");
			dlg.Title = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ImportTitle");
			dlg.Multiselect = true;

			// This fixed key restores the dialog's stored state; the state is saved again only
			// after the user confirms with OK.
			Guid guidFileDialog = new Guid("{1E6DC251-05B9-4d24-BC25-757F5A12436A}");
			dlg.RestoreState(guidFileDialog);

			if (dlg.ShowDialog(APEnvironment.FrameForm) != DialogResult.OK)
				return;

			dlg.StoreState(guidFileDialog);

			// Null means the read was aborted, failed (an error was already shown) or the project
			// has no structure; in each case nothing is imported.
			var entries = ReadEntries(project.Handle, dlg.FileNames, out Profile profile, out string profileName);
			if (entries == null)
				return;

			// Stops the import when add-on resolution was aborted or the install arguments could
			// not be created.
			if (!CheckForMissingAddOns(entries, project))
			{
				return;
			}

			var navigator = FindNagivator();
			if (navigator != null)
			{
				// Re-enables the navigator's grandparent control; both parent levels are checked
				// for null first.
				if (navigator.Control.Parent?.Parent != null)
				{
					navigator.Control.Parent.Parent.Enabled = true;
				}
			}

            // The dialog is modeless. The loop below keeps pumping messages until DialogResult
            // becomes OK or Cancel, and any other value keeps it waiting.
            ImportDialog importDlg = new ImportDialog();
            importDlg.Initialize(entries);
            importDlg.Show(APEnvironment.FrameForm);
            _bDialogOpen = true;

            while (true)
            {
                // WaitMessage blocks until input arrives and DoEvents dispatches it, so the dialog
                // stays responsive while the result is polled after each batch of messages.
                WaitMessage();
                Application.DoEvents();

                switch (importDlg.DialogResult)
                {
                    case DialogResult.OK:
                        {
                            importDlg.Close();
                            _bDialogOpen = false;

                            IPSNode selectedNode = importDlg.SelectedTargetNode;
                            IEnumerable<IPSObjectStreamEntry> selectedEntries = importDlg.GetSelectedEntries();
                            // Adds the entries that the selected objects declare as dependencies.
                            var entriesToImport = GetEntriesToImport(entries, selectedEntries);

                            // Uses the default reporter and Recovery handling, so a paste
                            // exception becomes a Failed result and a warning instead of being
                            // thrown.
                            ReportFinish(DoImport(project.Handle, selectedNode, entriesToImport));

                            return;
                        }
                    case DialogResult.Cancel:
                        importDlg.Close();
                        _bDialogOpen = false;
                        return;
                }
            }
        }

		/// <summary>
		/// Returns true to let the import continue. The check is skipped when the add-on service is
		/// absent or the OEM setting is present and true. Otherwise it enqueues the missing types
		/// and, if there are any, waits until the service's RequiredAddOns count changes before
		/// running the install command.
		/// </summary>
		private bool CheckForMissingAddOns(IPSObjectStreamEntry[] entries, IProject project)
		{
			var disableAddonService = APEnvironment.Engine.OEMCustomization.HasValue("InstallerIntegration", "DisableAddonService") &&
									  APEnvironment.Engine.OEMCustomization.GetBoolValue("InstallerIntegration", "DisableAddonService");
			if (APEnvironment.RequiredAddOnsServiceOrNull == null || disableAddonService)
				return true;

			// This snapshot is the baseline for the wait loop; a change in the count signals that
			// resolution has produced a result.
			var requiredAddOnCountBeforeImport = APEnvironment.RequiredAddOnsServiceOrNull.RequiredAddOns.Length;

			// Fresh scope so that DequeueExternalTypes removes only the types enqueued by this
			// call.
			var scope = Guid.NewGuid();
			var missingTypes = CollectMissingTypes(entries);

			APEnvironment.RequiredAddOnsServiceOrNull?.EnqueueExternalTypes(missingTypes, project.Handle, scope);

			if (missingTypes.Any() && APEnvironment.Engine.CommandManager is ICommandManager3 commandManager3)
			{
				IProgressCallback progress = null;

				try
				{
					progress = APEnvironment.Engine.StartLengthyOperation();

					// Lengthy operation for update required add-on informations.
					progress.Abortable = true;
					string tasksName = Strings.ResolvingMissingAddons;
					string nextUnit = Strings.AddOns;
					progress.NextTask(tasksName, 1, nextUnit);

					// Exits only when the count differs from the snapshot; if it never changes,
					// the loop runs until the user aborts.
					while (APEnvironment.RequiredAddOnsServiceOrNull.RequiredAddOns.Length == requiredAddOnCountBeforeImport)
					{
						// Let the a UI drive the progress in another thread
						WaitMessage();
						Application.DoEvents();

						if (progress.Aborting)
						{
							// On abort the enqueued types are withdrawn and the import stops.
							APEnvironment.RequiredAddOnsServiceOrNull.DequeueExternalTypes(project.Handle, scope);
							return false;
						}
					}

					// Marks the single declared unit as done.
					progress.TaskProgress("", 1);
					progress.Finish();
				}
				finally
				{
					progress?.Finish();
				}
				var arguments = commandManager3.CreateStandardCommandBatchArguments(_guidInstallRequiredAddOnsCommand, false);

				// Null arguments are handled like an abort: the types are dequeued and the import
				// stops.
				if (arguments == null)
				{
					// aborted or failed
					APEnvironment.RequiredAddOnsServiceOrNull.DequeueExternalTypes(project.Handle, scope);
					return false;
				}

				commandManager3.ExecuteCommand(_guidInstallRequiredAddOnsCommand, arguments);
			}

			return true;
		}

		/// <summary>
		/// Collects the type GUIDs the entries need but the environment cannot resolve, with the
		/// HashSet removing duplicates. Entries whose MetaObject is not IMetaObject7 contribute
		/// nothing.
		/// </summary>
		private IEnumerable<Guid> CollectMissingTypes(IPSObjectStreamEntry[] entries)
		{
			var missingTypes = new HashSet<Guid>();
			foreach (var entry in entries)
			{
				var mo = entry.MetaObject as IMetaObject7;
				if (mo != null)
				{
					if (mo.IncompleteDeserializationInfo != null && mo.IncompleteDeserializationInfo.Type != null)
					{
						// When deserialization was incomplete, only that recorded type is added,
						// without checking whether type information exists for it.
						missingTypes.Add(TypeGuidAttribute.FromType(mo.IncompleteDeserializationInfo.Type).Guid);
					}
					else
					{
						AddObjectTypesToList(missingTypes, mo);
					}

					// GUIDs from the required-type providers are added for every IMetaObject7
					// entry, but only when no type information exists for them.
					missingTypes.AddRange(APEnvironment.RequiredTypeGuidProviders.SelectMany(p => p.GetRequiredTypeGuids(entry.Object)).Where(typeGuid => APEnvironment.TryGetTypeInformation(typeGuid) == null));
				}
			}

			return missingTypes;
		}

		private static void AddObjectTypesToList(HashSet<Guid> missingTypes, IMetaObject7 mo)
		{
			var allObjectTypeGuids = new LList<Guid>();
			// Guid.Empty object types and null GUID arrays are skipped; from the rest, only GUIDs
			// without type information are kept.
			if (mo.ObjectTypeGuid != Guid.Empty)
			{
				allObjectTypeGuids.Add(mo.ObjectTypeGuid);
			}

			if (mo.EmbeddedObjectTypeGuids != null)
			{
				allObjectTypeGuids.AddRange(mo.EmbeddedObjectTypeGuids);
			}

			if (mo.PropertyTypeGuids != null)
			{
				allObjectTypeGuids.AddRange(mo.PropertyTypeGuids);
			}

			foreach (Guid objectTypeGuid in allObjectTypeGuids)
			{
				if (APEnvironment.TryGetTypeInformation(objectTypeGuid) == null)
				{
					missingTypes.Add(objectTypeGuid);
				}
			}
		}

		/// <summary>
		/// Returns the selected entries followed by any dependent entries not already present.
		/// Union drops duplicates, so if A is selected and declares {B, A}, the result is {A, B}.
		/// </summary>
		private static IEnumerable<IPSObjectStreamEntry> GetEntriesToImport(IEnumerable<IPSObjectStreamEntry> entries,
			IEnumerable<IPSObjectStreamEntry> selectedEntries)
		{
			IEnumerable<IPSObjectStreamEntry> dependentEntries = new List<IPSObjectStreamEntry>();
			foreach (var selectedEntry in selectedEntries)
			{
				if (selectedEntry.Object is IObjectWithImportDependencies objectWithImportDependency)
				{
					dependentEntries = dependentEntries.Union(objectWithImportDependency.GetAdditionalEntriesToImport(entries));
				}
			}
			
			return selectedEntries.Union(dependentEntries);
		}

		internal static IPSObjectStreamEntry[] ReadEntries(int nProjectHandle, IEnumerable<String> fileNames)
		{
			// Wraps a plain enumerable in a list so that Count is available for progress, and
			// discards the profile outputs.
			return ReadEntries(nProjectHandle, fileNames as ICollection<string> ?? new LList<String>(fileNames), out Profile profile, out string profileName);
		}

		internal static IPSObjectStreamEntry[] ReadEntries(int nProjectHandle, ICollection<String> fileNames, out Profile profile, out string profileName)
		{
			IProjectStructure6 projectStructure = APEnvironment.ObjectMgr.GetProjectStructure(nProjectHandle) as IProjectStructure6;
			profile = null;
			profileName = null;
			if(projectStructure == null)
				return null;

			LList<IPSObjectStreamEntry> entries = new LList<IPSObjectStreamEntry>();
			IProgressCallback progress = APEnvironment.Engine.StartLengthyOperation();
			progress.Abortable = true;

			String sTaskName = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ImportReadingImportFilesTask");
			String sTaskUnit = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ImportReadingImportFilesUnit");

			// One progress unit per file.
			progress.NextTask(sTaskName, fileNames.Count, sTaskUnit);

			try
			{
				foreach (String sFileName in fileNames)
				{
					try
					{
						progress.TaskProgress(sFileName);
						// Abort is checked before each file is opened; returning null discards
						// entries already read, and finally still ends the progress.
						if (progress.Aborting)
							return null;

						// With XmlResolver set to null, external resources referenced by the file
						// are not resolved. A single temp file is reused for every StructuredView
						// element.
						using (AuthFileStream file = AuthFile.OpenRead(sFileName))
						using (XmlReader xmlReader = new XmlTextReader(new StreamReader(file, System.Text.Encoding.UTF8, false, 65536)) { XmlResolver = null })
						using (AuthFileStream stream = LongPathFile.OpenTempFile(System.IO.Path.GetTempFileName(), 65536))
						{
							while (xmlReader.Read())
							{
								// Each StructuredView element is copied on its own into the
								// truncated temp stream and parsed there. A file with several such
								// elements contributes entries from each, and the profile outputs
								// keep the last element's values.
								if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "StructuredView")
								{
									stream.Position = 0;
									stream.SetLength(0);

									using (XmlTextWriter xmlWriter = new XmlTextWriter(new NonDisposingStreamWrapper(stream), null))
										XmlHelper.DumpInnerXml(xmlWriter, xmlReader);

									// may succeed but return null in case of the structured view is empty
									FillEntries(ReadFromObjectStream(stream, projectStructure, out profile, out profileName), entries);
								}
							}
						}
					}
					catch (SilentOperationCancelledException)
					{
						// A silent cancel returns null without a message. Any other exception is
						// shown and also returns null, so one unreadable file stops the whole
						// read.
						return null;
					}
					catch (Exception ex)
					{
						APEnvironment.MessageService.Error(ex.Message, "ReadEntriesError", new Object[] { ex });
						return null;
					}
				}
			}
			finally
			{
				progress.Finish();
			}

			return entries.ToArray();
		}

		/// <summary>
		/// Appends the stream's entries in index order; a null stream adds nothing.
		/// </summary>
		private static void FillEntries(IPSObjectStream objectStream, LList<IPSObjectStreamEntry> entries)
		{
			// I'm not sure how this happens but there was a report where ObjectStream == null
			if (objectStream != null)
				for (int i = 0; i < objectStream.EntryCount; i++)
					entries.Add(objectStream.GetEntry(i));
		}

		/// <summary>
		/// Any exception from the compact reader triggers a retry with the plain XML reader; an
		/// exception from that retry reaches ReadEntries' error handler.
		/// </summary>
		private static IPSObjectStream ReadFromObjectStream(Utilities.AuthFileStream tempStream, IProjectStructure6 projectStructure, out Profile profile, out string profileName)
		{
			IPSObjectStream objectStream;

			try
			{
				objectStream = ReadFromObjectStream(tempStream, projectStructure, GUID_COMPACTXMLARCHIVEREADER);
				objectStream.GetProfile(out profile, out profileName);
			}
			catch
			{
				objectStream = ReadFromObjectStream(tempStream, projectStructure, GUID_XMLARCHIVEREADER);
				objectStream.GetProfile(out profile, out profileName);
			}

			return objectStream;
		}

		private static IPSObjectStream ReadFromObjectStream(AuthFileStream tempStream, IProjectStructure6 projectStructure, Guid archiveReader)
		{
			// Rewinds the stream, which has just been written or was partly consumed by the first
			// reader attempt.
			tempStream.Position = 0;

			IPSObjectStream objectStream = projectStructure.CreateObjectStream();

			if (objectStream is IPSObjectStream2 objectStream2)
				objectStream2.Read(tempStream, archiveReader, false);
			else
				objectStream.Read(tempStream, archiveReader);

			return objectStream;
		}

		/// <summary>
		/// Pastes the entries under rootNode, or at the project root when rootNode is null, routing
		/// paste events to the reporter. It then derives the result: Failed first, then skipped
		/// objects, then a changed last-change timestamp, otherwise Success.
		/// </summary>
		internal static NativeXmlImportResult DoImport(int projectHandle, IPSNode rootNode, IEnumerable<IPSObjectStreamEntry> entries, INativeImportProgressReporter reporter = null, ErrorHandling errorHandling = ErrorHandling.Recovery)
		{
			if (reporter == null)
				reporter = new ProgressReporter();

			var projectStructure = APEnvironment.ObjectMgr.GetProjectStructure(projectHandle) as IProjectStructure6;
			// Without a project structure nothing is pasted and Success is returned.
			if (projectStructure == null)
				return NativeXmlImportResult.Success;

			// Clears earlier import messages so that the list shows only this run.
			APEnvironment.MessageStorage.ClearMessages(ExportImportMessageCategory.Singleton);

			bool bFailed = false;
			bool bObjectsWereSkipped = false;

			EventHandler<PSPasteEventArgs> handleProgress = delegate (object sender, PSPasteEventArgs e) {
				var ce = new StructuredViewPasteNodeEventArgs(e.Name, e.ParentNode?.ObjectGuid ?? Guid.Empty, e.ObjectGuid, e.Object, e.Properties, e.Exception);

				reporter.HandleProgress(sender, ce);
			};
			// The overwrite flags and Cancel chosen by the reporter are copied back to the
			// original event, so the user's decisions reach the paste.
			EventHandler<PSPasteConflictEventArgs> handleConflict = delegate (object sender, PSPasteConflictEventArgs e) {
				var cf = new StructuredViewPasteConflictEventArgs(Array.ConvertAll(e.Conflicts, conflict => new PasteConflict(conflict.Name, conflict.ExistingNode?.ObjectGuid ?? Guid.Empty, conflict.NewParentNode?.ObjectGuid ?? Guid.Empty, conflict.NewObjectGuid, conflict.NewObject, conflict.NewProperties, conflict.InternalData)));
				reporter.HandleConflict(sender, cf);
				e.Cancel = cf.Cancel;
				for (Int32 i = 0; i < cf.Conflicts.Length; i++)
					e.SetOverwriteFlag(i, cf.GetOverwriteFlag(i));
			};
			EventHandler<PSPasteSkipEventArgs> handleSkip = delegate (object sender, PSPasteSkipEventArgs e) {
				// Set only for non-empty name lists; the closure's value is read after the paste
				// finishes.
				if (e.ObjectNames?.Length > 0)
					bObjectsWereSkipped = true;
				var cs = new StructuredViewPasteSkipEventArgs(e.ObjectNames);
				reporter.HandleSkip(sender, cs);
			};

			// Timestamp taken before pasting and compared afterwards to detect whether the paste
			// changed the primary project.
			DateTime previousProjectChange = APEnvironment.ObjectMgr.GetLastChange(APEnvironment.Engine.Projects.PrimaryProject.Handle);

			IPSObjectStream pasteObjectStream = projectStructure.CreateObjectStream();

			foreach (IPSObjectStreamEntry entry in entries)
			{
				pasteObjectStream.AddEntry(entry);
			}

			// paste into main structured view
			String sFileName = Path.GetTempFileName();
			IProgressCallback progress = APEnvironment.Engine.StartLengthyOperation();
			progress.Abortable = false;

			String sTaskName = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ImportImportingTask");
			progress.NextTask(sTaskName, 2, string.Empty);

			try
			{
				progress.TaskProgress(string.Empty);

				// A rootNode that is neither IPSNode2 nor null pastes nothing and falls through to
				// the result checks.
				if (rootNode is IPSNode2 node2)
					node2.PasteFromStream(pasteObjectStream, handleProgress, handleConflict, handleSkip);
				else if (rootNode == null)
					projectStructure.PasteFromStream(pasteObjectStream, handleProgress, handleConflict, handleSkip);
			}
			catch (Exception e)
			{
				// ShowErrorMessages records the exception and Unrecoverable rethrows it after the
				// finally block runs; otherwise the run is marked Failed.
				if (errorHandling.HasFlag(ErrorHandling.ShowErrorMessages))
					APEnvironment.MessageStorage.AddMessage(ExportImportMessageCategory.Singleton, new ImportErrorMessage(e));

				if (errorHandling.HasFlag(ErrorHandling.Unrecoverable))
					throw;
				
				bFailed = true;
			}
			finally
			{
				// Errors while deleting the temp file are ignored so that the progress is still
				// finished.
				try { AuthFile.Delete(sFileName); }
				catch { }

				progress.Finish();
			}

			if (bFailed)
				return NativeXmlImportResult.Failed;

			if (bObjectsWereSkipped)
				return NativeXmlImportResult.SuccessButSkippedObjects;

			if (APEnvironment.ObjectMgr.GetLastChange(APEnvironment.Engine.Projects.PrimaryProject.Handle) != previousProjectChange)
				return NativeXmlImportResult.Success_ChangesInSrcProject;
			return NativeXmlImportResult.Success;
		}

		#endregion
		#endregion

	}
	#endregion
}
