// Stand-in for the IDE's users and rights page of the device editor (PELTELOR.ElreVia.DeviceEditor):
// the objects of the device as a tree and, for the selected object, part 007's rights tree of the
// device's groups (RightsTreeTableModel); printing prints the rights of every group with 007's
// RightsManagementPrintPainter (found by name, as the IDE finds the parts). The device's groups and
// rights are a plain database in memory per device address for the run: the groups Administrator
// (every right on the device) and Everyone (view), the objects Device > PlcLogic, Files, Settings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Printing;

namespace PELTELOR.ElreVia.DeviceEditor
{
    public class UsersAndRightsPage : SplitContainer
    {
        private const BindingFlags Internal = BindingFlags.Instance | BindingFlags.NonPublic;
        private static readonly Dictionary<string, Tuple<DeviceUserManagement, DeviceRightsManagement>> s_devices = new Dictionary<string, Tuple<DeviceUserManagement, DeviceRightsManagement>>();
        private readonly DeviceUserManagement _users;
        private readonly DeviceRightsManagement _rights;

        public UsersAndRightsPage(string stAddress)
        {
            if (!s_devices.TryGetValue(stAddress, out var device))
                s_devices[stAddress] = device = CreateDatabase();
            _users = device.Item1;
            _rights = device.Item2;
            Type nodeType = StandInDeviceEditorView.PartType("ObjectTreeTableNode");
            var objects = new TreeTableModel();
            objects.AddColumn("Object", HorizontalAlignment.Left, null, null, true);
            foreach (IDeviceRightsObject obj in _rights.TopLevelObjects)
                objects.AddRootNode((ITreeTableNode)Activator.CreateInstance(nodeType, Internal, null, new object[] { obj, null }, null));
            object model = Activator.CreateInstance(StandInDeviceEditorView.PartType("RightsTreeTableModel"), Internal, null, new object[] { _users, DeviceUserManagementFlags.None }, null);
            Rights.Model = (ITreeTableModel)model;
            EventHandler showRights = (s, e) =>
            {
                ITreeTableNode[] selected = Objects.SelectedNodes.Select(n => Objects.GetModelNode(n)).ToArray();
                Array nodes = Array.CreateInstance(nodeType, selected.Length);
                Array.Copy(selected, nodes, selected.Length);
                model.GetType().GetMethod("SetSelectedObjectNodes", Internal).Invoke(model, new object[] { nodes });
                Rights.Model = Rights.Model;
            };
            Objects.SelectionChanged += showRights;
            Objects.Model = objects;
            Objects.ExpandAll();
            Panel1.Controls.Add(Objects);
            Panel2.Controls.Add(Rights);
            Objects.GetNodeAtRow(0).Selected = true;
            showRights(this, EventArgs.Empty);
        }

        /// <summary>The objects of the device.</summary>
        public TreeTableView Objects { get; } = new TreeTableView { Dock = DockStyle.Fill };

        /// <summary>The groups' rights on the selected object.</summary>
        public TreeTableView Rights { get; } = new TreeTableView { Dock = DockStyle.Fill };

        public IPrintPainter CreatePrintPainter()
            => (IPrintPainter)Activator.CreateInstance(StandInDeviceEditorView.PartType("RightsManagementPrintPainter"), Internal, null, new object[] { _users, _rights }, null);

        private static Tuple<DeviceUserManagement, DeviceRightsManagement> CreateDatabase()
        {
            var users = new DeviceUserManagement();
            users.Groups.Add(new DeviceGroup("Administrator"));
            users.Groups.Add(new DeviceGroup("Everyone"));
            var device = new DeviceRightsObject("Device");
            new DeviceRightsObject("PlcLogic", device);
            new DeviceRightsObject("Files", device);
            new DeviceRightsObject("Settings", device);
            device.SetPermissions("Administrator", DevicePermissions.View | DevicePermissions.Modify | DevicePermissions.Execute | DevicePermissions.AddRemoveChildren, DevicePermissions.None);
            device.SetPermissions("Everyone", DevicePermissions.View, DevicePermissions.None);
            var rights = new DeviceRightsManagement();
            rights.Objects.Add(device);
            return Tuple.Create(users, rights);
        }
    }
}
