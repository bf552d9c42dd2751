/*
 * Drives the download dialog through the model listener, and keeps the button enabling in step
 * with whether a download runs. Initialize must run first; it builds the tree model that every
 * other member reads. Downloading runs inside a single call to the download manager, with a
 * DownloadProgress as its callback. While that call lasts, _progress is non-null; this field is
 * the only running flag used by UpdateEnabling and CancelDownload. Every callback from the
 * download compares each row's shown state with its item's state and pushes the differences to the
 * view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// Downloads the selected missing libraries from the library store and installs them (one
    /// compound action of the project), following the state of each; a running download can be
    /// cancelled, downloaded libraries can be uninstalled again.
    /// </summary>
    internal class LibraryDownloadController : ILibraryDownloadViewListener
    {
        /// <summary>
        /// _model and _nProjectHandle are set by Initialize; _progress exists only while
        /// DownloadMissingLibrariesCompoundAction is on the stack.
        /// </summary>
        private readonly ILibraryDownloadModelListener _modelListener;
        private LibraryDownloadTreeModel _model;
        private int _nProjectHandle;
        private DownloadProgress _progress;

        internal LibraryDownloadController(ILibraryDownloadModelListener modelListener)
        {
            _modelListener = modelListener;
        }

        public void Initialize(IEnumerable<ILibraryDownloadItem> unavailableLibraries, int iProjectHandle, Guid gdLibManObject)
        {
            _nProjectHandle = iProjectHandle;
            _model = new LibraryDownloadTreeModel(unavailableLibraries);
            _modelListener.SetTableModel(_model);
            _modelListener.SetVisible(EEditorPosition.ProgressIndicator, false);
            UpdateEnabling();
        }

        /// <summary>
        /// Start needs a selected row that is not installed, and Uninstall needs a selected
        /// installed row; both are off while a download runs. Close is off only then, and the
        /// dialog uses that to detect a running download.
        /// </summary>
        private void UpdateEnabling()
        {
            bool bRunning = _progress != null;
            _modelListener.SetEnabled(EEditorPosition.StartDownload, !bRunning && _model.Nodes.Any(n => n.Selected && n.Item.DownloadState != ELibraryDownloadState.Installed));
            _modelListener.SetEnabled(EEditorPosition.CancelDownload, bRunning);
            _modelListener.SetEnabled(EEditorPosition.Uninstall, !bRunning && _model.Nodes.Any(n => n.Selected && n.Item.DownloadState == ELibraryDownloadState.Installed));
            _modelListener.SetEnabled(EEditorPosition.Close, !bRunning);
        }

        public bool IsSelected(LibraryDownloadNode node) => node.Selected;

        /// <summary>
        /// Changed redraws the check column; the enabling is recomputed because the set of selected
        /// rows decides Start and Uninstall.
        /// </summary>
        public void SetSelected(IEnumerable<LibraryDownloadNode> nodes, bool bSelected)
        {
            foreach (LibraryDownloadNode node in nodes)
                node.Selected = bSelected;
            _model.Changed();
            UpdateEnabling();
        }

        /// <summary>
        /// The selected libraries that are not installed yet are downloaded and installed; a library
        /// the store does not have ends as failed.
        /// </summary>
        public void DownloadMissingLibrariesCompoundAction()
        {
            // This is the same filter as the Start enabling; with no such row the method returns
            // before anything changes.
            LibraryDownloadNode[] nodes = _model.Nodes.Where(n => n.Selected && n.Item.DownloadState != ELibraryDownloadState.Installed).ToArray();
            if (nodes.Length == 0)
                return;
            IUndoManager undoMgr = APEnvironment.ObjectMgr.GetUndoManager(_nProjectHandle);
            _progress = new DownloadProgress(this, nodes);
            _modelListener.SetVisible(EEditorPosition.ProgressIndicator, true);
            // The range is 100 steps per library, e.g. 3 libraries give 0..300, and the step
            // totals reported later are added against it.
            _modelListener.TaskProgress(0, 0, nodes.Length * 100);
            UpdateEnabling();
            // The undo manager may be null; otherwise the changes made during the download are
            // bracketed as one compound action.
            undoMgr?.BeginCompoundAction(Strings.DownloadMissingLibrariesCaption);
            try
            {
                APEnvironment.LibraryDownloadManager.Download(nodes.Select(n => n.Item).ToArray(), _progress);
            }
            finally
            {
                // The finally block closes the compound action even when Download throws. It then
                // reports the final states, and only afterwards clears _progress, which re-enables
                // the buttons.
                undoMgr?.EndCompoundAction();
                _progress.ReportStates();
                _progress = null;
                _modelListener.SetVisible(EEditorPosition.ProgressIndicator, false);
                UpdateEnabling();
            }
        }

        /// <summary>
        /// Copying the item state into ShownState marks the change as reported, so ReportStates
        /// does not send it again.
        /// </summary>
        public void DownloadStateChanged(LibraryDownloadNode node)
        {
            node.ShownState = node.Item.DownloadState;
            _model.Changed();
            _modelListener.EnsureVisible(node);
        }

        /// <summary>
        /// This only raises the flag on the callback; with no download running it does nothing.
        /// </summary>
        public void CancelDownload()
        {
            if (_progress != null)
                _progress.Aborting = true;
        }

        /// <summary>
        /// The selected libraries that were installed by the download are uninstalled again.
        /// </summary>
        public void Uninstall()
        {
            foreach (LibraryDownloadNode node in _model.Nodes.Where(n => n.Selected && n.Item.DownloadState == ELibraryDownloadState.Installed && n.Item.Library != null))
            {
                // The repository comes from the item when it is a LibraryDownloadItem; otherwise
                // it is looked up by the library's display name.
                IManagedLibraryRepository repository = (node.Item as LibraryDownloadItem)?.Repository;
                if (repository == null)
                    APEnvironment.ManagedLibraryMgr.FindLibrary(node.Item.Library.DisplayName, out repository);
                APEnvironment.ManagedLibraryMgr.UninstallLibrary(repository, node.Item.Library);
                // The row is reset to no library and state None, so it counts as missing again and
                // Start can pick it up.
                node.Item.Library = null;
                node.Item.DownloadState = ELibraryDownloadState.None;
                DownloadStateChanged(node);
            }
            UpdateEnabling();
        }

        /// <summary>
        /// When the view goes away, a running download is asked to abort.
        /// </summary>
        public void PresentationLayerDestroyed()
        {
            CancelDownload();
        }

        /// <summary>
        /// The progress of a running download: the steps of all libraries on one indicator, the
        /// changed states reported to the controller.
        /// </summary>
        private class DownloadProgress : IProgressCallback
        {
            private readonly LibraryDownloadController _controller;
            private readonly LibraryDownloadNode[] _nodes;
            /// <summary>
            /// Running total of the steps reported over all libraries, shown against the range set
            /// at start.
            /// </summary>
            private int _nSteps;

            internal DownloadProgress(LibraryDownloadController controller, LibraryDownloadNode[] nodes)
            {
                _controller = controller;
                _nodes = nodes;
            }

            /// <summary>
            /// Only rows whose item state differs from the shown state are reported, and reporting
            /// syncs them, so each change reaches the view once.
            /// </summary>
            internal void ReportStates()
            {
                foreach (LibraryDownloadNode node in _nodes.Where(n => n.ShownState != n.Item.DownloadState))
                    _controller.DownloadStateChanged(node);
            }

            public bool Aborting { get; set; }

            public bool Abortable { get; set; }

            /// <summary>
            /// Each callback reports states, so rows change as the download moves on, not only at
            /// the end.
            /// </summary>
            public void NotifyNextTask(string stTask, int nTotalSteps, string stUnit, bool bCancellable) => ReportStates();

            public void NotifyTaskProgress(string stItem) => ReportStates();

            public void NextTask(string stTask, int nTotalSteps, string stUnit) => ReportStates();

            public void TaskProgress(string stItem) => ReportStates();

            /// <summary>
            /// Steps add up across calls, e.g. 40 then 60 moves the indicator to 40 and then to
            /// 100.
            /// </summary>
            public void TaskProgress(string stItem, int nSteps)
            {
                _nSteps += nSteps;
                _controller._modelListener.TaskProgress(_nSteps);
                ReportStates();
            }

            public void Finish() => ReportStates();
        }
    }
}
