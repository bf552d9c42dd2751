/*
 * Keeps a flat tree-table of the breakpoints of one selected application in step with the
 * breakpoint manager. The constructor adds the eight display columns and subscribes to the
 * manager's Set, Cleared and Changed events. SetApplication rebuilds every row from the manager,
 * and the event handlers then add, remove or refresh single rows. A Hashtable shared by all these
 * methods maps each breakpoint to its row node, so a row can be found again from the breakpoint in
 * an event. Breakpoints that are IBP5 with Visible false are left out in every path.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Collections;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Breakpoints
{
    class BreakpointModel : AbstractTreeTableModel
    {
        #region Fields
        TreeTableView _treeTableView;
        /// <summary>
        /// Maps each listed breakpoint to its row node so that clear and change events can find the
        /// row. Keys compare by the breakpoint objects' Equals and GetHashCode, as in any
        /// Hashtable.
        /// </summary>
        Hashtable _bp2Node = new Hashtable();
        /// <summary>
        /// Application whose breakpoints are listed. Null means none, and then OnBreakpointSet adds
        /// nothing.
        /// </summary>
        ObjectId _application = null;
        #endregion

        #region Constructor
        public BreakpointModel(TreeTableView treeTableView)
        {
            if (treeTableView == null)
                throw new ArgumentNullException("treeTableView");
            _treeTableView = treeTableView;

            // The columns are added in the order of the COLIDX constants in BreakpointNode, from 0
            // (POU) to 7 (last value update). GetValue is looked up by that index, so reordering
            // these calls without changing the constants would put values under the wrong headers.
            UnderlyingModel.AddColumn(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "POU"), HorizontalAlignment.Left,
                IconLabelTreeTableViewRenderer.NormalString, IconTextBoxTreeTableViewEditor.TextBox,
                false);
            UnderlyingModel.AddColumn(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "Location"), HorizontalAlignment.Left,
                LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox,
                false);
            UnderlyingModel.AddColumn(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "InstancePath"), HorizontalAlignment.Left,
                LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox,
                false);
            UnderlyingModel.AddColumn(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "Tasks"), HorizontalAlignment.Left,
                LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox,
                false);
            UnderlyingModel.AddColumn(Strings.Condition, HorizontalAlignment.Left,
                LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox,
                false);
            UnderlyingModel.AddColumn(Strings.HitCountCondition, HorizontalAlignment.Left,
                LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox,
                false);
            UnderlyingModel.AddColumn(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "CurrentHitCount"), HorizontalAlignment.Left,
                LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox,
                false);
            UnderlyingModel.AddColumn(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "LastValueUpdate"), HorizontalAlignment.Left,
                LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox,
                false);

            // From here on the manager's events drive the row updates one breakpoint at a time.
            APEnvironment.BPMgr.BreakpointSet += new BPEventHandler(OnBreakpointSet);
            APEnvironment.BPMgr.BreakpointCleared += new BPEventHandler(OnBreakpointCleared);
            APEnvironment.BPMgr.BreakpointChanged += new BPEventHandler(OnBreakpointChanged);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Replaces the whole list with the visible breakpoints of the given application, and null
        /// leaves an empty list. Any exception is shown to the user by its message, and EndUpdate
        /// still runs.
        /// </summary>
        public void SetApplication(ObjectId application)
        {
            try
            {
                _treeTableView.BeginUpdate();

                // Rows and the lookup map are cleared together, so no map entry points at a
                // removed row.
                UnderlyingModel.ClearRootNodes();
                _bp2Node.Clear();

                _application = application;
                
                // No query is made for a null application, and a null result from the manager is
                // handled like an empty array.
                IBP[] bps = (_application != null) ? APEnvironment.BPMgr.GetBreakpoints(_application.ObjectGuid) : null;
                if (bps != null)
                {                    
                    foreach (IBP bp in bps)
                    {
                        IBP5 bp5 = bp as IBP5;
                        // The same Visible test guards all three event handlers, so these
                        // breakpoints never get a row.
                        if (bp5 != null && bp5.Visible == false)
                            continue;
                        AddBreakpointNode(bp);
                    }
                }
            }
            catch (Exception ex)
            {
                APEnvironment.MessageService.Error(ex.Message, "SetApplicationError");
            }
            finally
            {
                _treeTableView.EndUpdate();
            }
        }

        /// <summary>
        /// Empties the list and forgets the application. Any exception is swallowed, and EndUpdate
        /// still runs.
        /// </summary>
        public void Clear()
        {
            try
            {
                _treeTableView.BeginUpdate();

                UnderlyingModel.ClearRootNodes();
                _bp2Node.Clear();
                _application = null;
            }
            catch
            {
                
            }
            finally
            {
                _treeTableView.EndUpdate();
            }
        }

        /// <summary>
        /// Appends one root row. It is called from SetApplication, inside that method's own
        /// BeginUpdate/EndUpdate pair, and from OnBreakpointSet. Unlike SetApplication, it lets
        /// exceptions reach the caller.
        /// </summary>
        void AddBreakpointNode(IBP bp)
        {
            try
            {
                _treeTableView.BeginUpdate();

                Debug.Assert(bp != null);
                BreakpointNode node = new BreakpointNode(bp);
                
                UnderlyingModel.AddRootNode(node);
                // The indexer replaces an existing entry for the same breakpoint instead of
                // throwing as Hashtable.Add would.
                _bp2Node[bp] = node;
            }
            finally
            {
                _treeTableView.EndUpdate();
            }
        }

        /// <summary>
        /// Removes the row of a breakpoint. A breakpoint without a row, such as one of another
        /// application, is ignored.
        /// </summary>
        void RemoveBreakpointNode(IBP bp)
        {
            try
            {
                _treeTableView.BeginUpdate();

                BreakpointNode node = GetBreakpointNode(bp);
                if (node != null)
                {
                    UnderlyingModel.RemoveRootNode(node);
                    _bp2Node.Remove(bp);
                }
            }
            finally
            {
                _treeTableView.EndUpdate();
            }
        }

        BreakpointNode GetBreakpointNode(IBP bp)
        {
            Debug.Assert(bp != null);
            // The Hashtable indexer yields null for an unknown key, so callers get null rather
            // than an exception.
            return _bp2Node[bp] as BreakpointNode;
        }

        void OnBreakpointSet(object sender, BPEventArgs e)
        {         
            if (e == null)
                throw new ArgumentNullException("e");

            IBP5 bp5 = e.Breakpoint as IBP5;
            if(bp5 != null && bp5.Visible == false)
            {
                return;
            }

            // Breakpoints of other applications are not added, and none are added when no
            // application is set.
            if (_application != null && _application.ObjectGuid == e.Breakpoint.ApplicationGuid)
                AddBreakpointNode(e.Breakpoint);
        }

        void OnBreakpointCleared(object sender, BPEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e");

            IBP5 bp5 = e.Breakpoint as IBP5;
            if(bp5 != null && bp5.Visible == false)
            {
                return;
            }

            // No application check is needed here, because RemoveBreakpointNode does nothing for a
            // breakpoint that has no row.
            RemoveBreakpointNode(e.Breakpoint);
        }

        void OnBreakpointChanged(object sender, BPEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e");

            IBP5 bp5 = e.Breakpoint as IBP5;
            if(bp5 != null && bp5.Visible == false)
            {
                return;
            }

            BreakpointNode node = GetBreakpointNode(e.Breakpoint);
            if(node != null)
            {
                try
                {
                    _treeTableView.BeginUpdate();
                    // The instance path and the task list are recomputed on a change. The POU,
                    // location, condition and hit-count text keep the values captured when the
                    // node was built.
                    node.UpdateInstancePath();
                    node.UpdateTaskList();
                    // Marks only this row as changed, found by its index among the root nodes,
                    // instead of rebuilding the list.
                    RaiseChanged(new TreeTableModelEventArgs(null, UnderlyingModel.Sentinel.GetIndex(node), node));
                }
                finally
                {
                    _treeTableView.EndUpdate();
                }
            }
        }
        #endregion
    }
}
