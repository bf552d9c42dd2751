/*
 * Contract for the library manager control's editor logic. It gives access to the editor and
 * undo/redo performer and runs recorded actions. It answers enabled and command queries, and opens
 * the placeholder, repository, parameter, properties, details and summary views. It deletes,
 * exports, adds, downloads and reloads libraries, handles certificates, and receives selection,
 * page and double-click notifications.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.LibManEditor.AddManagedLibrary;
using PELTELOR.ElreVia.LibManEditor.LibraryFinder;

namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
	internal interface ILibManViewListener
	{
		IEditor GetEditor();

		ILibManUndoRedoPerformer UndoRedoPerformer { get; }

		/// <summary>
		/// Runs an undoable action, records it and returns an array of long values.
		/// </summary>
		long[] ExecuteAndRecordAction(IUndoableAction action);

		bool IsEnabled(EEditorPosition eEditorPosition);

		void PresentationLayerCreated();

		void PresentationLayerDestroyed();

		void ShowPlaceholders();

		void ShowSummary(ILibraryFinderConsumer consumer);

		void ShowIconExplanation();
		
		void ShowRepositoryDialog();

		void ShowParameterDialog();

		void ShowPropertiesDialog();

		void ShowDetailsDialog();

		void Delete();

		void Export();

		void DownloadMissingLibraries();
		/// <summary>
		/// The flag picks whether the returned object is requested for modification.
		/// </summary>
		ILibManObject9 GetLibManObject(bool bToModify);

		/// <summary>
		/// One overload checks a given library manager object; the other takes no argument.
		/// </summary>
		bool IsLibManUnderDevice(ILibManObject lmo);

		bool IsLibManUnderDevice();

		bool CanExecuteStandardCommand(Guid commandGuid);

		void ExecuteStandardCommand(Guid commandGuid);

		void Add();

		void AddNewLibraries(string[] arguments, IEnumerable<AbstractAddInfo> addInfo);

		void NodeSelectionChanged(IEnumerable<LibraryTreeNode> selectedTopLevelNodes, IEnumerable<LibraryTreeNode> selectedNodes);

		/// <summary>
		/// Two read-only certificate flags; TrustSelfSignedCertificate and Reload take the related
		/// actions.
		/// </summary>
		bool HasLibraryCertificate { get; }
		bool HasLibraryUntrustedSelfSignedCertificate { get; }

		void TrustSelfSignedCertificate();

		void UpdateLibraryInfos(bool refreshTreeImmediately);

		void Reload(System.Security.Cryptography.X509Certificates.X509Certificate2 cert);

		bool InCompoundAction { get; }

		void TryToReloadLibrary();

		void ExtensionPageChanged(ILibManEditorExtensionPage extPage);

		void DoubleClickPerformed(LibraryTreeNode selectedTopLevelNode);
	}
}
