/*
 * Represents one user group as a leaf row in the rights tree table, holding a merged permission
 * state for each of four columns. For the object nodes currently selected, it reads each object's
 * explicit grants and denies for the group name. A cleared permission falls back to the nearest
 * ancestor that sets it, shown as implicitly granted or denied. The per-node results are merged
 * across the selection, so disagreement shows as Indeterminate. Edits to columns 1–4 are forwarded
 * to the RightsTreeTableModel as Grant, Deny or Clear, and tooltips are derived from GetValue.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    /// <summary>
    /// The node reports no children and no parent, so the table shows it as a flat leaf row.
    /// </summary>
    class GroupPermissionsNode : ITreeTableNode2
    {
        #region construction and destruction

        /// <summary>
        /// The name is the key passed to GetPermissions on every object, so an empty name is
        /// rejected as well as null. The flags decide what is shown for objects that have no stored
        /// entry for the group, and the model receives the edits.
        /// </summary>
        internal GroupPermissionsNode(string stName, DeviceUserManagementFlags flags, RightsTreeTableModel model)
        {
            if (string.IsNullOrEmpty(stName))
            {
                throw new ArgumentNullException("stName");
            }
            this.Name = stName;
            this.Flags = flags;
            // Starting with an empty selection means GetValue returns Unknown for every permission
            // column until SetSelectedObjectNodes is called.
            _selectedObjectNodes = new List<ObjectTreeTableNode>();
            _model = model;
        }

        #endregion
        #region properties

        internal string Name { get; }

        internal DeviceUserManagementFlags Flags { get; }

        #endregion
        #region non public methods

        /// <summary>
        /// The enumerable is stored as given and enumerated again on every GetValue call, including
        /// the calls made for tooltips, so a lazily computed sequence is recomputed each time.
        /// </summary>
        internal void SetSelectedObjectNodes(IEnumerable<ObjectTreeTableNode> nodes)
        {
            if (nodes == null)
            {
                throw new ArgumentNullException("nodes");
            }
            _selectedObjectNodes = nodes;
        }

        #endregion
        #region ITreeTableNode implementation

        public int ChildCount
        {
            get
            {
                return 0;
            }
        }

        public bool HasChildren
        {
            get
            {
                return false;
            }
        }

        public ITreeTableNode Parent
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// ChildCount is always 0, so every index is out of range.
        /// </summary>
        public ITreeTableNode GetChild(int nIndex)
        {
            // Group node has no child nodes:
            throw new ArgumentOutOfRangeException("nIndex");
        }

        public int GetIndex(ITreeTableNode node)
        {
            // -1 means the node is not one of this node's children, which holds for every node.
            return -1;
        }

        /// <summary>
        /// Gets a possible parent state of the given object by recursive search.
        /// </summary>
        /// <param name="stName">the name of the group</param>
        /// <param name="objectChild">the object for which to search the parent state</param>
        /// <param name="permissionToCheck">the permission to check if it's defined on the upper object</param>
        private State GetParentStateRecursively(string stName, IDeviceRightsObject objectChild, DevicePermissions permissionToCheck)
        {
            // Starting from Cleared means the result is Cleared when no ancestor sets the
            // permission. Only the direct parent's explicit state is read and turned into its
            // implicit form. The search recurses to the grandparent only while the parent leaves
            // the permission cleared. If the parent has no entry for this group at all, the search
            // stops there with Cleared. Example: the parent clears Modify and the grandparent
            // grants it, so the result is GrantedImplicitly.
            State state = State.Cleared;
            DevicePermissions grantedRights;
            DevicePermissions deniedRights;
            if (objectChild.ParentObject != null && objectChild.ParentObject.GetPermissions(this.Name, out grantedRights, out deniedRights))
            {
                State parentState = GetState(grantedRights, deniedRights, permissionToCheck);
                if (parentState == State.Granted)
                {
                    state = State.GrantedImplicitly;
                }
                else if (parentState == State.Denied)
                {
                    state = State.DeniedImplicitly;
                }
                if (state == State.Cleared && objectChild.ParentObject.ParentObject != null)
                {
                    // State still unknown, check upper nodes:
                    state = GetParentStateRecursively(stName, objectChild.ParentObject, permissionToCheck);
                }
            }
            return state;
        }

        /// <summary>
        /// All four merged states are computed on every call, whatever column is asked for, by
        /// walking the whole selection.
        /// </summary>
        public object GetValue(int nColumnIndex)
        {
            DevicePermissions grantedRights;
            DevicePermissions deniedRights;
            // Unknown acts as the seed meaning "no node merged yet" for each column's running
            // result.
            State state = State.Unknown;
            State modifyState = State.Unknown;
            State execState = State.Unknown;
            State viewState = State.Unknown;

            // Build state from selected rtos:
            foreach (ObjectTreeTableNode node in _selectedObjectNodes)
            {
                // Per-node states stay Unknown for any permission the object does not offer.
                State nodeAddRemoveState = State.Unknown;
                State nodeModifyState = State.Unknown;
                State nodeExecState = State.Unknown;
                State nodeViewState = State.Unknown;

                // Get permissions from node:
                if (node.Object.GetPermissions(this.Name, out grantedRights, out deniedRights))
                {
                    // Objects of this type advertise which permissions apply to them, and only
                    // those are evaluated. Each one is read from the explicit sets first and falls
                    // back to the ancestors when cleared.
                    if (node.Object is IDeviceRightsObject2)
                    {
                        // Check if the object provides an add/remove child permission:
                        if (((IDeviceRightsObject2)node.Object).AvailablePermissions.HasFlag(DevicePermissions.AddRemoveChildren))
                        {
                            nodeAddRemoveState = GetState(grantedRights, deniedRights, DevicePermissions.AddRemoveChildren);
                            if (nodeAddRemoveState == State.Cleared)
                            {
                                nodeAddRemoveState = GetParentStateRecursively(this.Name, node.Object, DevicePermissions.AddRemoveChildren);
                            }
                        }

                        // Check if the object provides a modify permission:
                        if (((IDeviceRightsObject2)node.Object).AvailablePermissions.HasFlag(DevicePermissions.Modify))
                        {
                            nodeModifyState = GetState(grantedRights, deniedRights, DevicePermissions.Modify);
                            if (nodeModifyState == State.Cleared)
                            {
                                nodeModifyState = GetParentStateRecursively(this.Name, node.Object, DevicePermissions.Modify);
                            }
                        }

                        // Check if the object provides an execute permission:
                        if (((IDeviceRightsObject2)node.Object).AvailablePermissions.HasFlag(DevicePermissions.Execute))
                        {
                            nodeExecState = GetState(grantedRights, deniedRights, DevicePermissions.Execute);
                            if (nodeExecState == State.Cleared)
                            {
                                nodeExecState = GetParentStateRecursively(this.Name, node.Object, DevicePermissions.Execute);
                            }
                        }

                        // Check if the object provides a view permission:
                        if (((IDeviceRightsObject2)node.Object).AvailablePermissions.HasFlag(DevicePermissions.View))
                        {
                            nodeViewState = GetState(grantedRights, deniedRights, DevicePermissions.View);
                            if (nodeViewState == State.Cleared)
                            {
                                nodeViewState = GetParentStateRecursively(this.Name, node.Object, DevicePermissions.View);
                            }
                        }
                    }
                    else
                    {
                        // We can't differentiate between the rights:
                        nodeAddRemoveState = GetState(grantedRights, deniedRights, DevicePermissions.AddRemoveChildren);
                        // For other object types, all four permissions come from the explicit sets
                        // only, with no ancestor lookup, so a cleared permission stays Cleared.
                        nodeModifyState = GetState(grantedRights, deniedRights, DevicePermissions.Modify);
                        nodeExecState = GetState(grantedRights, deniedRights, DevicePermissions.Execute);
                        nodeViewState = GetState(grantedRights, deniedRights, DevicePermissions.View);
                    }
                }
                else
                {
                    // Check if the node has dynamical permissions:
                    if (node.Object is IDeviceRightsObject2)
                    {
                        // Check if the device grants all rights if nothing else is available:
                        if (this.Flags.HasFlag(DeviceUserManagementFlags.AllRightsIfNoRightsAvailable))
                        {
                            // With no stored entry and AllRightsIfNoRightsAvailable set, every
                            // permission the object offers shows as explicitly Granted, not
                            // GrantedImplicitly. Permissions it does not offer stay Unknown.
                            if (((IDeviceRightsObject2)node.Object).AvailablePermissions.HasFlag(DevicePermissions.AddRemoveChildren))
                            {
                                nodeAddRemoveState = State.Granted;
                            }
                            else
                            {
                                nodeAddRemoveState = State.Unknown;
                            }
                            if (((IDeviceRightsObject2)node.Object).AvailablePermissions.HasFlag(DevicePermissions.Modify))
                            {
                                nodeModifyState = State.Granted;
                            }
                            else
                            {
                                nodeModifyState = State.Unknown;
                            }
                            if (((IDeviceRightsObject2)node.Object).AvailablePermissions.HasFlag(DevicePermissions.Execute))
                            {
                                nodeExecState = State.Granted;
                            }
                            else
                            {
                                nodeExecState = State.Unknown;
                            }
                            if (((IDeviceRightsObject2)node.Object).AvailablePermissions.HasFlag(DevicePermissions.View))
                            {
                                nodeViewState = State.Granted;
                            }
                            else
                            {
                                nodeViewState = State.Unknown;
                            }
                        }
                        else
                        {
                            // Check if the object provides an add/remove child permission:
                            if (((IDeviceRightsObject2)node.Object).AvailablePermissions.HasFlag(DevicePermissions.AddRemoveChildren))
                            {
                                // Without that flag, the permissions offered come only from
                                // ancestors, giving implicit states, or Cleared when no ancestor
                                // sets them.
                                nodeAddRemoveState = GetParentStateRecursively(this.Name, node.Object, DevicePermissions.AddRemoveChildren);
                            }
                            else
                            {
                                nodeAddRemoveState = State.Unknown;
                            }
                            // Check if the object provides a modify permission:
                            if (((IDeviceRightsObject2)node.Object).AvailablePermissions.HasFlag(DevicePermissions.Modify))
                            {
                                nodeModifyState = GetParentStateRecursively(this.Name, node.Object, DevicePermissions.Modify);
                            }
                            else
                            {
                                nodeModifyState = State.Unknown;
                            }
                            // Check if the object provides an execute permission:
                            if (((IDeviceRightsObject2)node.Object).AvailablePermissions.HasFlag(DevicePermissions.Execute))
                            {
                                nodeExecState = GetParentStateRecursively(this.Name, node.Object, DevicePermissions.Execute);
                            }
                            else
                            {
                                nodeExecState = State.Unknown;
                            }
                            // Check if the object provides a view permission:
                            if (((IDeviceRightsObject2)node.Object).AvailablePermissions.HasFlag(DevicePermissions.View))
                            {
                                nodeViewState = GetParentStateRecursively(this.Name, node.Object, DevicePermissions.View);
                            }
                            else
                            {
                                nodeViewState = State.Unknown;
                            }
                        }
                    }
                    else
                    {
                        // Check if the object provides all rights if nothin else is available:
                        if (this.Flags.HasFlag(DeviceUserManagementFlags.AllRightsIfNoRightsAvailable))
                        {
                            // Other object types without an entry get all four permissions granted
                            // or all four denied, depending on the flag alone.
                            nodeModifyState = State.Granted;
                            nodeExecState = State.Granted;
                            nodeViewState = State.Granted;
                            nodeAddRemoveState = State.Granted;
                        }
                        else
                        {
                            nodeModifyState = State.Denied;
                            nodeExecState = State.Denied;
                            nodeViewState = State.Denied;
                            nodeAddRemoveState = State.Denied;
                        }
                    }
                }

                // Evaluate:
                if (state == State.Unknown)
                {
                    // Merge example: node A Granted, then node B Granted gives Granted, then node
                    // C Denied gives Indeterminate. Per-node states are never Indeterminate, so
                    // once a column is Indeterminate it stays so. An Unknown node that comes first
                    // is replaced by the next node's state, but an Unknown node that follows a
                    // known state makes the column Indeterminate.
                    state = nodeAddRemoveState;
                }
                else if (nodeAddRemoveState != state)
                {
                    state = State.Indeterminate;
                }
                if (modifyState == State.Unknown)
                {
                    modifyState = nodeModifyState;
                }
                else if (nodeModifyState != modifyState)
                {
                    modifyState = State.Indeterminate;
                }
                if (execState == State.Unknown)
                {
                    execState = nodeExecState;
                }
                else if (nodeExecState != execState)
                {
                    execState = State.Indeterminate;
                }
                if (viewState == State.Unknown)
                {
                    viewState = nodeViewState;
                }
                else if (nodeViewState != viewState)
                {
                    viewState = State.Indeterminate;
                }
            }

            // Return associated values:
            switch (nColumnIndex)
            {
                // Column layout: 0 is the name cell with no icon, 1 add/remove children, 2 modify,
                // 3 view, 4 execute. View comes before execute here, and SetValue uses the same
                // mapping.
                case 0:
                    return new IconLabelTreeTableViewCellData((Image)null, this.Name);
                case 1:
                    return state;
                case 2:
                    return modifyState;
                case 3:
                    return viewState;
                case 4:
                    return execState;
                default:
                    // Any column outside 0–4 throws.
                    throw new IndexOutOfRangeException(nColumnIndex.ToString());
            }
        }

        /// <summary>
        /// Grant is tested before deny, so a permission present in both sets reads Granted. HasFlag
        /// needs every bit of the searched value, and the callers pass single permissions.
        /// </summary>
        static State GetState(DevicePermissions explicitelyGrantedPermissions, DevicePermissions explicitelyDeniedPermissions, DevicePermissions permissionToSearchFor)
        {
            State state;
            if (explicitelyGrantedPermissions.HasFlag(permissionToSearchFor))
            {
                state = State.Granted;
            }
            else if (explicitelyDeniedPermissions.HasFlag(permissionToSearchFor))
            {
                state = State.Denied;
            }
            else
            {
                state = State.Cleared;
            }
            return state;
        }

        public bool IsEditable(int nColumnIndex)
        {
            // Only the name column is read-only.
            return nColumnIndex > 0;
        }

        public void SetValue(int nColumnIndex, object value)
        {
            // A value that is not a State becomes null, and then nothing is written.
            State? state = value as State?;
            DevicePermissions permission = DevicePermissions.None;
            switch (nColumnIndex)
            {
                // ReSharper disable JoinDeclarationAndInitializer
                // ReSharper disable ConvertSwitchStatementToSwitchExpression
                case 1:
                    permission = DevicePermissions.AddRemoveChildren;
                    break;
                case 2:
                    permission = DevicePermissions.Modify;
                    break;
                case 3:
                    permission = DevicePermissions.View;
                    break;
                case 4:
                    permission = DevicePermissions.Execute;
                    break;
                // ReSharper restore ConvertSwitchStatementToSwitchExpression
                // ReSharper restore JoinDeclarationAndInitializer
            }
            if (state.HasValue)
            {
                // Only Granted, Denied and Cleared write anything. Implicit, Indeterminate and
                // Unknown values are ignored. The write targets the model's own current selection
                // rather than the stored _selectedObjectNodes.
                switch (state.Value)
                {
                    // ReSharper disable SwitchStatementMissingSomeCases
                    case State.Granted:
                        // ReSharper restore SwitchStatementMissingSomeCases
                        _model.Grant(_model.GetSelectedObjectNodes(), this, permission);
                        break;
                    case State.Denied:
                        _model.Deny(_model.GetSelectedObjectNodes(), this, permission);
                        break;
                    case State.Cleared:
                        _model.Clear(_model.GetSelectedObjectNodes(), this, permission);
                        break;
                }
            }
        }

        public void SwapChildren(int nIndex1, int nIndex2)
        {
            // Swapping is unsupported because the node has no children.
            throw new NotSupportedException();
        }

        public string GetToolTipText(int nColumnIndex)
        {
            // The full merge runs again here. Column 0 returns cell data rather than a State, so
            // it has no tooltip.
            State? state = this.GetValue(nColumnIndex) as State?;
            if (state.HasValue)
            {
                return GetToolTipText(state.Value);
            }
            return null;
        }

        /// <summary>
        /// Unknown, and any state not listed, falls to the default "not available" text.
        /// </summary>
        private string GetToolTipText(State state)
        {
            switch (state)
            {
                case State.Granted:
                    return Strings.UserRightGranted;
                case State.GrantedImplicitly:
                    return Strings.UserRightsGrantedByParent;
                case State.Denied:
                    return Strings.UserRightDenied;
                case State.DeniedImplicitly:
                    return Strings.UserRightsDeniedByParent;
                case State.Cleared:
                    return Strings.UserRightCleared;
                case State.Indeterminate:
                    return Strings.UserRightIndeterminate;
                default:
                    // Unknown should be new RTOs or RTOs from a rights list that were not present in the device
                    return Strings.UserRightNotAvailable;
            }
        }
        #endregion

        /// <summary>
        /// The selection is set from outside, while the model is used only to apply edits.
        /// </summary>
        IEnumerable<ObjectTreeTableNode> _selectedObjectNodes;
        RightsTreeTableModel _model;
    }
}
