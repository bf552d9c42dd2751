/*
 * Builds a small rights setup in memory and checks it in two ways. One test reads the print
 * painter's text layout and its paging over a short and a tall page. The other drives the
 * tree-table model's per-group permission cells, which show explicit, inherited and mixed states
 * for the selected objects.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.DeviceCommunicationEditor;
using Xunit;

namespace ElreVia.Tests.Part007
{
    /// <summary>The device's rights matrix with the in-memory rights database of the host stand-in.</summary>
    public class RightsTests
    {
        /// <summary>
        /// Returns fresh objects each call: Admin is granted View and Modify on PLC, Operator
        /// granted View and denied Modify there, and Logic, a child of PLC, has nothing set. Only
        /// PLC is added to the rights management; Logic is reached through its parent.
        /// </summary>
        private static (DeviceUserManagement, DeviceRightsManagement, DeviceRightsObject, DeviceRightsObject) Device()
        {
            var users = new DeviceUserManagement();
            users.Groups.Add(new DeviceGroup("Admin"));
            users.Groups.Add(new DeviceGroup("Operator"));
            var plc = new DeviceRightsObject("PLC");
            var logic = new DeviceRightsObject("Logic", plc);
            plc.SetPermissions("Admin", DevicePermissions.View | DevicePermissions.Modify, DevicePermissions.None);
            plc.SetPermissions("Operator", DevicePermissions.View, DevicePermissions.Modify);
            var rights = new DeviceRightsManagement();
            rights.Objects.Add(plc);
            return (users, rights, plc, logic);
        }

        [Fact]
        public void PrintPainterPrintsThePermissionMatrixOfTheGroups()
        {
            var (users, rights, plc, logic) = Device();
            var painter = new RightsManagementPrintPainter(users, rights);
            // The painter keeps its text in a private StringReader; reading it to the end gives
            // the full layout.
            string text = ((StringReader)typeof(RightsManagementPrintPainter).GetField("_reader", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(painter)).ReadToEnd();
            string[] lines = text.Split(new[] { System.Environment.NewLine }, System.StringSplitOptions.None);
            // The View section comes first: PLC with both groups marked +++, then Logic indented
            // deeper with both groups marked xxx, as Logic sets nothing itself; the Modify section
            // follows.
            Assert.Equal(new[] { "*View", "     PLC", "+++          Group Admin", "+++          Group Operator", "          Logic", "xxx               Group Admin", "xxx               Group Operator", "*Modify" },
                System.Linq.Enumerable.Take(lines, 8));
            // In the Modify section Operator, denied on PLC, is marked ---.
            Assert.Contains("---          Group Operator", text);

            using (var bitmap = new Bitmap(400, 2000))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                var small = new RightsManagementPrintPainter(users, rights);
                // A 60-pixel page can't hold all lines: PrintPage returns true, and the height it
                // reports lies within the page.
                Assert.True(small.PrintPage(g, new Rectangle(0, 0, 400, 60), out int nFirst));
                Assert.True(nFirst > 0 && nFirst <= 60);
                // The same painter goes on where it stopped; the 2000-pixel page takes the rest
                // and returns false.
                Assert.False(small.PrintPage(g, new Rectangle(0, 0, 400, 2000), out int nRest));
                Assert.True(nRest > 0);
            }
        }

        [Fact]
        public void GroupRowGrantsDeniesAndClearsAPermission()
        {
            var (users, rights, plc, logic) = Device();
            // The model has one row per group in the order of users.Groups, so child 0 is Admin
            // and child 1 is Operator.
            var model = new RightsTreeTableModel(users, DeviceUserManagementFlags.None);
            var operatorRow = (GroupPermissionsNode)model.Sentinel.GetChild(1);
            var plcNode = new ObjectTreeTableNode(plc, null);
            // The PLC node builds a child node for Logic.
            var logicNode = (ObjectTreeTableNode)plcNode.GetChild(0);
            model.SetSelectedObjectNodes(new[] { logicNode });
            // Column 2 holds the Modify permission; column 0 holds the group label.
            const int modify = 2;

            // On Logic, Operator's Modify comes from PLC's denial, so it shows as DeniedImplicitly
            // with the by-parent tooltip.
            Assert.Equal(State.DeniedImplicitly, operatorRow.GetValue(modify));
            Assert.Equal("Denied (by parent)", operatorRow.GetToolTipText(modify));
            operatorRow.SetValue(modify, State.Granted);
            Assert.Equal(State.Granted, operatorRow.GetValue(modify));
            // Setting Denied after Granted replaces the grant: GetPermissions shows no grant and
            // an explicit Modify denial on Logic.
            operatorRow.SetValue(modify, State.Denied);
            Assert.Equal(State.Denied, operatorRow.GetValue(modify));
            logic.GetPermissions("Operator", out DevicePermissions granted, out DevicePermissions denied);
            Assert.Equal((DevicePermissions.None, DevicePermissions.Modify), (granted, denied));
            // Cleared removes Logic's own setting, so the inherited denial shows again.
            operatorRow.SetValue(modify, State.Cleared);
            Assert.Equal(State.DeniedImplicitly, operatorRow.GetValue(modify));

            // Two selected objects in different states (set, and taken from the parent) show as mixed.
            model.SetSelectedObjectNodes(new[] { plcNode, logicNode });
            // For Admin's column 3 the value is set on PLC but taken from the parent on Logic, so
            // with both nodes selected the cell is Indeterminate.
            Assert.Equal(State.Indeterminate, ((GroupPermissionsNode)model.Sentinel.GetChild(0)).GetValue(3));
            Assert.Equal("Mixed", ((GroupPermissionsNode)model.Sentinel.GetChild(0)).GetToolTipText(3));
        }
    }
}
