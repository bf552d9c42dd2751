/*
 * Shows the call stack of one application as a tree-table with one root node per stack entry. The
 * constructor subscribes to the online manager's position changes, and each change rebuilds the
 * list on the view's thread through BuildCallStackList. That rebuild clears and refills both the
 * root nodes and _frames and records the application, and ActivateNode later reads them.
 * Dispose(true) is what removes the subscription.
 */
using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.Breakpoints
{
    /// <summary>
    /// Tree-table model of the call stack of the active application: one root node per frame,
    /// innermost first. It is rebuilt when the application's halt position changes.
    /// </summary>
    class CallstackModel : AbstractTreeTableModel
    {
        private readonly TreeTableView _treeTableView;
        private readonly CallstackView _view;
        /// <summary>
        /// The application of the last rebuild, which ActivateNode passes to the breakpoint
        /// manager.
        /// </summary>
        private Guid _applicationGuid;
        /// <summary>
        /// Holds only the nodes whose location information is IDataLocationInformation3. It is
        /// cleared on each rebuild, so nodes from an earlier list are no longer found.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<CallstackNode, DataLocationInformationForCallStackEntry> _frames
            = new System.Collections.Generic.Dictionary<CallstackNode, DataLocationInformationForCallStackEntry>();

        public CallstackModel(TreeTableView treeTableView, CallstackView view)
        {
            _treeTableView = treeTableView ?? throw new ArgumentNullException(nameof(treeTableView));
            _view = view;
            // The columns are added in this order: POU, then Location, then InstancePath.
            UnderlyingModel.AddColumn(Strings.POU, HorizontalAlignment.Left, IconLabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, false);
            UnderlyingModel.AddColumn(Strings.Location, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, false);
            UnderlyingModel.AddColumn(Strings.InstancePath, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, false);
            // The handler stays subscribed until Dispose(true) removes it.
            APEnvironment.OnlineMgr.CurrentPositionChanged += OnCurrentPositionChanged;
        }

        /// <summary>Loaded while the application halts (the frames can be opened), else its state.</summary>
        public ApplicationState State { get; private set; }

        private void OnCurrentPositionChanged(object sender, OnlineEventArgs e)
        {
            // The event may come from another thread, so BeginInvoke queues the rebuild on the
            // view's thread without waiting. Before the view has a handle, the rebuild runs
            // directly on the calling thread.
            if (_view.IsHandleCreated && _view.InvokeRequired)
                _view.BeginInvoke(new Action(() => BuildCallStackList(e)));
            else
                BuildCallStackList(e);
        }

        /// <summary>Lists the frames of the application the event names.</summary>
        public void BuildCallStackList(OnlineEventArgs e)
        {
            _applicationGuid = e.GuidApplication;
            UnderlyingModel.ClearRootNodes();
            _frames.Clear();
            // Guid.Empty, or an application that is missing or logged out, gives state None and an
            // empty list.
            IOnlineApplication app = _applicationGuid == Guid.Empty ? null : APEnvironment.OnlineMgr.GetApplication(_applicationGuid);
            ApplicationState state = app != null && app.IsLoggedIn ? app.ApplicationState : ApplicationState.None;
            // BreakpointReached is reported as Loaded. For example, a halted, logged-in
            // application gets Loaded and its frames are listed, while a logged-out one gets None
            // and an empty list.
            State = state == ApplicationState.BreakpointReached ? ApplicationState.Loaded : state;
            if (State == ApplicationState.Loaded)
            {
                ICallStackEntry[] stack = app.CallStack;
                for (int i = 0; i < stack.Length; i++)
                {
                    // An entry that is not ICallStackEntry2 still gets a node, with null
                    // information.
                    IDataLocationInformation info = (stack[i] as ICallStackEntry2)?.LocationInformation;
                    ISourcePosition position = (info as IDataLocationInformation3)?.SourcePosition;
                    // Only a frame with a source position gets a node that knows its object and
                    // position; i is the entry's index in the stack.
                    CallstackNode node = position != null
                        ? new CallstackNode(position.ProjectHandle, position.ObjectGuid, position.PositionCombination, position.Length, info, i, State)
                        : new CallstackNode(info, i, State);
                    UnderlyingModel.AddRootNode(node);
                    if (info is IDataLocationInformation3 info3)
                        _frames[node] = new DataLocationInformationForCallStackEntry(info3, i);
                }
            }
            // This is raised on every rebuild, also for an empty list, so the view clears too.
            RaiseStructureChanged();
        }

        /// <summary>Marks the frame as the one whose variables are shown, for the monitoring.</summary>
        public void ActivateNode(CallstackNode node)
        {
            // Nodes are compared by reference, so exactly the matching node is marked, and none is
            // marked for a node from an earlier list. The cast holds because BuildCallStackList
            // adds only CallstackNode roots.
            for (int i = 0; i < Sentinel.ChildCount; i++)
                ((CallstackNode)Sentinel.GetChild(i)).Activated = Sentinel.GetChild(i) == node;
            // A frame without an entry here is only marked, and the breakpoint manager is not told
            // about it.
            if (_frames.TryGetValue(node, out DataLocationInformationForCallStackEntry frame))
                APEnvironment.BPMgr.SetCurrentCallstackEntry(_applicationGuid, frame);
        }

        public void Dispose(bool bDisposing)
        {
            if (bDisposing)
                APEnvironment.OnlineMgr.CurrentPositionChanged -= OnCurrentPositionChanged;
        }
    }
}
