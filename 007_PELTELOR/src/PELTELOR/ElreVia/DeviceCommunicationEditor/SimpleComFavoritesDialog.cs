/*
 * Modal dialog for managing either favorite devices or gateways, depending on the constructor
 * flag. The entries are shown as a FavoritesModel in a TreeTableView placed inside the designer's
 * panel. Toolbar buttons add, delete and reorder top-level favorites, and each change sets a
 * changed flag. The caller reads the final order through GetFavorites. In gateway mode, gateways
 * added during the session are removed again on Cancel, and deleted ones are removed only on OK.
 * Reordering saves the expanded rows by node GUID and restores them afterwards, so the tree keeps
 * its shape.
 */
using System.Diagnostics;
using System.Windows.Forms;
using System;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.DeviceCommunicationEditor.Properties;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.Core.OnlineHelp;
using System.Collections.Generic;

#pragma warning disable IDE1006

namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
	public partial class SimpleComFavoritesDialog : Form, IHasAssociatedOnlineHelpTopic
	{
        private TreeTableView _treeTableView = new TreeTableView();
        private FavoritesModel _model = new FavoritesModel();
        /// <summary>
        /// GUIDs of the rows that were expanded before a reorder; StoreExpandedNodes fills the list
        /// and RestoreExpandedNodes reads it.
        /// </summary>
        private LList<Guid> _storedExpandedNodeGuids = new LList<Guid>();
        /// <summary>
        /// Gateways deleted in this session; they are removed only when OK is pressed with changes.
        /// </summary>
        private LList<FavoriteData> _gatewaysRemoved = new LList<FavoriteData>();
        /// <summary>
        /// Gateways added through Add in this session; they are removed again if the dialog is
        /// cancelled.
        /// </summary>
        private LList<FavoriteData> _gatewaysAdded = new LList<FavoriteData>();
        /// <summary>
        /// True while the constructor fills the view, so selection events raised during setup do
        /// not update the buttons.
        /// </summary>
        private bool _bIsReloading;
        /// <summary>
        /// Set by add, delete and move. When it is false, OK returns DialogResult.Cancel and skips
        /// gateway removal.
        /// </summary>
        private bool _bIsChanged;
        private bool _bIsGateway;

        internal SimpleComFavoritesDialog(IList<FavoriteData> infos, bool bIsGateway)
        {
            InitializeComponent();
            if (bIsGateway)
            {
                Text = Strings.ManageGateways;
            }
            else
            {
                Text = Strings.ManageFavoriteDevices;
            }
            // Suppresses UpdateControlStates from selection events until the explicit call at the
            // end of the constructor.
            _bIsReloading = true;
            _treeTableView.Dock = DockStyle.Fill;
            _treeTableView.KeepColumnWidthsAdjusted = true;
            _treeTableView.SelectionChanged += new EventHandler(_treeTableView_SelectionChanged);
            _treeTableView.MultiSelect = false;
            _treeTableView.ShowLines = true;
            _treeTableView.ShowRootLines = true;
            _treeTableView.OpenEditOnDblClk = false;
            _treeTableView.Indent = 20;
            // Sets the initial column width split to 40 and 60.
            _treeTableView.DistributeColumnWidths(40, 60);
            _treeTableView.Model = _model;
            // The fill is wrapped in BeginUpdate/EndUpdate, and all rows are expanded afterwards
            // so description rows are visible when the dialog opens.
            _treeTableView.BeginUpdate();
            _model.Refill(infos);
            _treeTableView.EndUpdate();
            _treeTableView.ExpandAll();
            // Selects and focuses the first row when at least one favorite exists;
            // UpdateControlStates needs a focused node before it enables any button.
            if (_model.Sentinel.ChildCount > 0)
            {
                _treeTableView.GetNodeAtRow(0).Selected = true;
                _treeTableView.GetNodeAtRow(0).Focus(0);
            }
            _toolStrip.Renderer = new ProfessionalToolStripRenderer();
            _panel.Controls.Add(_treeTableView);
            _bIsGateway = bIsGateway;
            UpdateControlStates();
            _bIsReloading = false;
            return;
        }

        /// <summary>
        /// Reads the sentinel's children in their current order, so moves made in the dialog are
        /// reflected. Every root is a FavoriteNode because only Refill and AddFavorite add roots.
        /// Returns an empty list when there are no favorites.
        /// </summary>
        internal List<FavoriteData> GetFavorites()
        {
            List<FavoriteData> result = new List<FavoriteData>();
            if (_model.Sentinel.ChildCount > 0)
            {
                for (int i = 0; i < _model.Sentinel.ChildCount; i++)
                {
                    result.Add(((FavoriteNode)(_model.Sentinel.GetChild(i))).Data);
                }
            }
            return result;
        }
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Delete behaves like the delete button and is reported as handled; other keys go to
            // the base handling.
            if (keyData == Keys.Delete)
            {
                _btnDelete_Click(this, new EventArgs());
                return true;
            }
            base.ProcessDialogKey(keyData);
            return false;
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            // If nothing changed, the result is Cancel even though OK was pressed.
            if (_bIsChanged)
            {
                DialogResult = DialogResult.OK;
                // Deleted gateways are removed only at this point, so cancelling leaves them in
                // place. A failure is reported and the loop continues with the next gateway.
                if (_bIsGateway && _gatewaysRemoved.Count > 0)
                {
                    foreach (var item in _gatewaysRemoved)
                    {
                        try
                        {
                            DeviceCommunicationHelper.RemoveGateway(item.Gateway);
                        }
                        catch (Exception ex)
                        {
                            APEnvironment.MessageService.Error(ex.Message, "ManageGatewaysFailed_OK");
                        }
                    }
                }
            }
            else
                DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Undoes this session's additions by removing each gateway added through Add. The designer
        /// sets this button's DialogResult to Cancel, which closes the dialog, and deletions were
        /// never applied, so nothing else needs restoring.
        /// </summary>
        private void _cancelButton_Click(object sender, EventArgs e)
        {
            if (_bIsGateway && _gatewaysAdded.Count > 0)
            {
                foreach (var item in _gatewaysAdded)
                {
                    try
                    {
                        DeviceCommunicationHelper.RemoveGateway(item.Gateway);
                    }
                    catch (Exception ex)
                    {
                        APEnvironment.MessageService.Error(ex.Message, "ManageGatewaysFailed_Cancel");
                    }
                }
            }
        }

        private void _btnMoveDown_Click(object sender, EventArgs e)
        {
            // Only a single selected favorite can move. Child rows fail the FavoriteNode test, and
            // any exception is swallowed.
            if (this._treeTableView.SelectedNodes.Count == 1)
            {
                try
                {
                    if (_treeTableView.GetModelNode(this._treeTableView.SelectedNodes[0]) is FavoriteNode node)
                    {
                        int nIndex = 0;
                        // Always true for a FavoriteNode, whose Parent is null, so the events
                        // below pass a null parent for root-level rows.
                        if (node.Parent == null)
                        {
                            // Expanded state is captured before the swap and reapplied after the
                            // structure-changed events, matched by UniqueID.
                            int nVisibleRowCount = StoreExpandedNodes();
                            nIndex = this._treeTableView.SelectedNodes[0].Index;
                            // Swapping on the sentinel reorders the root list. For example, with
                            // the selection at index 1, indexes 1 and 2 swap, so otherChild at
                            // index 2 is the moved favorite and is reselected. UpdateControlStates
                            // disables this button on the last row.
                            _model.Sentinel.SwapChildren(nIndex, nIndex + 1);
                            FavoriteNode child = _model.Sentinel.GetChild(nIndex) as FavoriteNode;
                            FavoriteNode otherChild = _model.Sentinel.GetChild(nIndex + 1) as FavoriteNode;
                            _model.RaiseStructureChanged(new TreeTableModelEventArgs(node.Parent, nIndex, child));
                            _model.RaiseStructureChanged(new TreeTableModelEventArgs(node.Parent, nIndex + 1, otherChild));

                            RestoreExpandedNodes(nVisibleRowCount);
                            TreeTableViewNode _otherTableViewNode = this._treeTableView.GetViewNode(otherChild);
                            if (_otherTableViewNode != null)
                                _otherTableViewNode.Selected = true;
                            _bIsChanged = true;
                        }
                    }
                }
                catch
                {
                }
            }

        }

        private void _btnMoveUp_Click(object sender, EventArgs e)
        {
            if (this._treeTableView.SelectedNodes.Count == 1)
            {
                try
                {
                    if (_treeTableView.GetModelNode(this._treeTableView.SelectedNodes[0]) is FavoriteNode node)
                    {
                        int nIndex = 0;
                        if (node.Parent == null)
                        {
                            int nVisibleRowCount = StoreExpandedNodes();
                            nIndex = this._treeTableView.SelectedNodes[0].Index;
                            // Mirror of move down. With the selection at index 2, indexes 2 and 1
                            // swap, so otherChild at index 1 is the moved favorite and is
                            // reselected. UpdateControlStates disables this button on the first
                            // row.
                            _model.Sentinel.SwapChildren(nIndex, nIndex - 1);
                            FavoriteNode child = _model.Sentinel.GetChild(nIndex) as FavoriteNode;
                            FavoriteNode otherChild = _model.Sentinel.GetChild(nIndex - 1) as FavoriteNode;
                            _model.RaiseStructureChanged(new TreeTableModelEventArgs(node.Parent, nIndex, child));
                            _model.RaiseStructureChanged(new TreeTableModelEventArgs(node.Parent, nIndex - 1, otherChild));

                            RestoreExpandedNodes(nVisibleRowCount);
                            TreeTableViewNode _otherTableViewNode = this._treeTableView.GetViewNode(otherChild);
                            if (_otherTableViewNode != null)
                                _otherTableViewNode.Selected = true;
                            _bIsChanged = true;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        private void _btnDelete_Click(object sender, System.EventArgs e)
        {
            if (this._treeTableView.SelectedNodes.Count == 1)
            {
                try
                {
                    if (_treeTableView.GetModelNode(this._treeTableView.SelectedNodes[0]) is FavoriteNode node)
                    {
                        // In gateway mode the deletion is only recorded here; the gateway itself
                        // is removed when OK is pressed.
                        if (_bIsGateway)
                        {
                            _gatewaysRemoved.Add(node.Data);
                        }
                        _bIsChanged = true;
                        this._model.RemoveFavorite(node);
                        // After removal, the first remaining row is selected if any rows are left.
                        if (_model.Sentinel.ChildCount > 0)
                        {
                            TreeTableViewNode _tableViewNode = this._treeTableView.GetNodeAtRow(0);
                            if (_tableViewNode != null)
                                _tableViewNode.Selected = true;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        private void _btnAdd_Click(object sender, EventArgs e)
        {
            if (_bIsGateway)
            {
                // Gateway mode: the gateway returned by the helper's dialog is recorded in
                // _gatewaysAdded so Cancel can remove it again.
                var gateway = DeviceCommunicationHelper.AddGatewayWithDialogue();
                if (gateway != null)
                {
                    FavoriteData data = DeviceCommunicationHelper.CreateFavoriteGateway(gateway);
                    if (data != null)
                    {
                        _gatewaysAdded.Add(data);
                        FavoriteNode node = new FavoriteNode(data);
                        _model.AddFavorite(node);
                        // Expands the new favorite so its description rows are visible.
                        _treeTableView.GetViewNode(node).Expand();
                        _bIsChanged = true;
                    }
                }
            }
            else
            {
                try
                {
                    AddDeviceForm newDialog = new AddDeviceForm();
                    if (newDialog.ShowDialog(APEnvironment.FrameForm) == DialogResult.OK)
                    {
                        string name = string.Empty;
                        string nodeAddress = string.Empty;
                        // Builds the favorite's name from the chosen mode. IP gives address:port,
                        // NodeAddress wraps the address in brackets and also passes it as
                        // nodeAddress, and SystemAddress and Name use their value directly. Any
                        // other mode leaves both strings empty.
                        switch (newDialog.TrackingMode)
                        {
                            case DeviceTrackingMode.IP:
                                name = newDialog.IpAddress.ToString() + ":" + newDialog.PortNumber.ToString();
                                break;
                            case DeviceTrackingMode.SystemAddress:
                                name = newDialog.SystemAddress;
                                break;
                            case DeviceTrackingMode.NodeAddress:
                                name = "[" + newDialog.SystemAddress + "]";
                                nodeAddress = newDialog.SystemAddress;
                                break;
                            case DeviceTrackingMode.Name:
                                name = newDialog.DeviceName;
                                break;
                            default:
                                break;
                        }
                        var data = DeviceCommunicationHelper.CreateBasicPlc(name, newDialog.TrackingMode, nodeAddress);
                        if (data != null)
                        {
                            FavoriteNode node = new FavoriteNode(data);
                            _model.AddFavorite(node);
                            _treeTableView.GetViewNode(node).Expand();
                            _bIsChanged = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    APEnvironment.MessageService.Error(ex.Message, "Error_AddDeviceFailed");
                }
            }
        }

        private void _treeTableView_SelectionChanged(object sender, EventArgs e)
        {
            // Skips selection events raised while the constructor is still filling the view.
            if (!_bIsReloading)
            {
                UpdateControlStates();
            }
        }

        /// <summary>
        /// Delete and both move buttons are enabled only when exactly one row is selected, a node
        /// is focused, and that row is a favorite; otherwise all three are disabled. With three
        /// favorites, focus on index 0 disables Up and focus on index 2 disables Down.
        /// </summary>
        private void UpdateControlStates()
        {
            if (_treeTableView.SelectedNodes.Count == 1
                && _treeTableView.FocusedNode != null)
            {
                if (_treeTableView.GetModelNode(this._treeTableView.SelectedNodes[0]) is FavoriteNode)
                {
                    _btnDelete.Enabled = true;
                    _btnMoveDown.Enabled = true;
                    _btnMoveUp.Enabled = true;
                    if (_treeTableView.FocusedNode.Index == 0)
                        _btnMoveUp.Enabled = false;
                    if (_treeTableView.FocusedNode.Index == (_treeTableView.Nodes.Count - 1))
                        _btnMoveDown.Enabled = false;
                }
                else
                {
                    _btnDelete.Enabled = false;
                    _btnMoveDown.Enabled = false;
                    _btnMoveUp.Enabled = false;
                }
            }
            else
            {
                _btnDelete.Enabled = false;
                _btnMoveDown.Enabled = false;
                _btnMoveUp.Enabled = false;
            }
        }

        /// <summary>
        /// Clears the previous snapshot, then walks the visible rows and records the UniqueID of
        /// every expanded row, nested rows as FavoriteChildNode and top-level rows as FavoriteNode.
        /// Returns the visible row count, which RestoreExpandedNodes uses as its walk limit.
        /// </summary>
        private int StoreExpandedNodes()
        {
            _storedExpandedNodeGuids.Clear();
            int nVisibleRowCount = _treeTableView.VisibleRowCount;
            for (int i = 0; i < nVisibleRowCount; i++)
            {
                TreeTableViewNode row = _treeTableView.GetNodeAtRow(i);
                Debug.Assert(row != null);
                if (row.Expanded && row.Parent != null)
                {
                    FavoriteChildNode node = _treeTableView.GetModelNode(row) as FavoriteChildNode;
                    if (node != null)
                        _storedExpandedNodeGuids.Add(node.UniqueID);
                }
                if (row.Expanded && row.Parent == null)
                {
                    FavoriteNode node = _treeTableView.GetModelNode(row) as FavoriteNode;
                    if (node != null)
                        _storedExpandedNodeGuids.Add(node.UniqueID);
                }
            }
            return nVisibleRowCount;
        }

        /// <summary>
        /// Walks the same number of rows as the snapshot and expands each row whose model node's
        /// UniqueID was recorded, matching top-level rows as FavoriteNode and nested rows as
        /// FavoriteChildNode. Errors are ignored, and EndUpdate runs in finally, so the update
        /// started here is always ended.
        /// </summary>
        private void RestoreExpandedNodes(int nVisibleRowCount)
        {
            try
            {
                _treeTableView.BeginUpdate();
                for (int i = 0; i < nVisibleRowCount; i++)
                {
                    TreeTableViewNode row = _treeTableView.GetNodeAtRow(i);
                    if (row != null && row.Parent == null)
                    {
                        FavoriteNode node = _treeTableView.GetModelNode(row) as FavoriteNode;
                        if (node != null && _storedExpandedNodeGuids.Contains(node.UniqueID))
                            row.Expand();
                    }
                    else if (row != null && row.Parent != null)
                    {
                        var node = _treeTableView.GetModelNode(row) as FavoriteChildNode;
                        if (node != null && _storedExpandedNodeGuids.Contains(node.UniqueID))
                            row.Expand();
                    }
                }
            }
            catch { } //nothing to do
            finally
            {
                _treeTableView.EndUpdate();
            }
        }

        #region IHasAssociatedOnlineHelpTopic Members

        /// <summary>
        /// No keyword is provided; help is located through the URL below, a fixed topic in the
        /// compiled help file.
        /// </summary>
        public string GetOnlineHelpKeyword()
        {
            return null;
        }

        public string GetOnlineHelpUrl()
		{
            return "elrevia.chm::/_fenvavel_edt_device_communication_settings.htm";
		}		

		#endregion
	}
}
