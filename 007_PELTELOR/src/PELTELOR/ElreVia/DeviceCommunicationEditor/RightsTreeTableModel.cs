/*
 * Builds five columns and one root GroupPermissionsNode per device group, and keeps the object
 * selection coming from the object tree, handing each new selection to every group node. Grant,
 * Deny and Clear each pass a small function to Change. Change reads a group's granted and denied
 * sets from each given object, computes the new pair and writes it back.
 */
namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using PELTELOR.ElreVia.Controls.Controls;
    using PELTELOR.ElreVia.Core.Online;

    /// <summary>
    /// The rights matrix of the device: a row per user group, a column per permission, for the objects
    /// selected in the object tree. Granting, denying and clearing write the groups' permissions on
    /// those objects.
    /// </summary>
    internal class RightsTreeTableModel : AbstractTreeTableModel
    {
        private readonly List<GroupPermissionsNode> _groups = new List<GroupPermissionsNode>();
        /// <summary>
        /// Starts empty, so the groups see no selected objects until SetSelectedObjectNodes is
        /// first called.
        /// </summary>
        private IEnumerable<ObjectTreeTableNode> _selectedObjectNodes = new ObjectTreeTableNode[0];

        internal RightsTreeTableModel(IDeviceUserManagement userManagement, DeviceUserManagementFlags flags)
        {
            // Column 0 holds the group name; the four permission columns follow in this order.
            UnderlyingModel.AddColumn(Strings.Group, HorizontalAlignment.Left, IconLabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, true);
            UnderlyingModel.AddColumn(Strings.PermissionAddRemoveChildren, HorizontalAlignment.Center, IconLabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, true);
            UnderlyingModel.AddColumn(Strings.PermissionModify, HorizontalAlignment.Center, IconLabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, true);
            UnderlyingModel.AddColumn(Strings.PermissionView, HorizontalAlignment.Center, IconLabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, true);
            UnderlyingModel.AddColumn(Strings.PermissionExecute, HorizontalAlignment.Center, IconLabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, true);
            // Rows appear in the order of GroupList, and _groups keeps the same nodes so that
            // selection changes can reach them.
            foreach (IDeviceGroup group in userManagement.GroupList)
            {
                var node = new GroupPermissionsNode(group.Name, flags, this);
                _groups.Add(node);
                UnderlyingModel.AddRootNode(node);
            }
        }

        internal IEnumerable<ObjectTreeTableNode> GetSelectedObjectNodes()
        {
            return _selectedObjectNodes;
        }

        internal void SetSelectedObjectNodes(IEnumerable<ObjectTreeTableNode> nodes)
        {
            // ToList takes a copy, so a lazy sequence or one the caller changes later cannot alter
            // what the groups see.
            _selectedObjectNodes = nodes.ToList();
            foreach (GroupPermissionsNode group in _groups)
            {
                group.SetSelectedObjectNodes(_selectedObjectNodes);
            }
        }

        internal void Grant(IEnumerable<ObjectTreeTableNode> nodes, GroupPermissionsNode group, DevicePermissions permission)
        {
            // Example: with granted = View and denied = Modify, granting Modify gives granted =
            // View|Modify and denied empty, so the permission never ends up in both sets.
            Change(nodes, group, (granted, denied) => new[] { granted | permission, denied & ~permission });
        }

        internal void Deny(IEnumerable<ObjectTreeTableNode> nodes, GroupPermissionsNode group, DevicePermissions permission)
        {
            Change(nodes, group, (granted, denied) => new[] { granted & ~permission, denied | permission });
        }

        internal void Clear(IEnumerable<ObjectTreeTableNode> nodes, GroupPermissionsNode group, DevicePermissions permission)
        {
            // Clearing takes the permission out of both sets and leaves every other bit as it was.
            Change(nodes, group, (granted, denied) => new[] { granted & ~permission, denied & ~permission });
        }

        /// <summary>
        /// Works on the nodes passed in, not on the stored selection, and writes each object
        /// separately. Index 0 of the result is the granted set and index 1 the denied set.
        /// </summary>
        private static void Change(IEnumerable<ObjectTreeTableNode> nodes, GroupPermissionsNode group, System.Func<DevicePermissions, DevicePermissions, DevicePermissions[]> change)
        {
            foreach (ObjectTreeTableNode node in nodes)
            {
                DevicePermissions granted, denied;
                node.Object.GetPermissions(group.Name, out granted, out denied);
                DevicePermissions[] result = change(granted, denied);
                node.Object.SetPermissions(group.Name, result[0], result[1]);
            }
        }
    }
}
