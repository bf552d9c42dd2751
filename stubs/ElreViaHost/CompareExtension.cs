// File > Compare with Project... in the main window: the open project with another project file
// (CompareOption.Compare); a "Compare" tab lists every object with its mark, and shows the diff
// view of the selected differing object.
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.ProjectCompare;

namespace PELTELOR.ElreVia.HostProgram
{
    public class CompareExtension : IMainWindowExtension
    {
        /// <summary>
        /// Adds the item at the end of the File menu, which GetMenu creates if it is missing. Its
        /// Enabled state is refreshed each time File opens, so it stays greyed out while no primary
        /// project is open. Errors from the compare go through window.Guarded and become error
        /// messages.
        /// </summary>
        public void Extend(MainWindow window)
        {
            var compare = new ToolStripMenuItem("Compare with Project...", null, (s, e) => window.Guarded(() => Compare(window)));
            ToolStripMenuItem file = window.GetMenu("File");
            file.DropDownItems.Add(compare);
            file.DropDownOpening += (s, e) => compare.Enabled = Projects.Primary != null;
        }

        private static void Compare(MainWindow window)
        {
            string[] files;
            using (var dialog = new OpenFileDialog { Filter = "Projects (*.project;*.library)|*.project;*.library|All files|*.*" })
                files = dialog.ShowFileDialog(window);
            // Anything but exactly one chosen file leaves the window unchanged.
            if (files.Length == 1)
                Show(window, files[0], CompareOption.Compare(Projects.RequirePrimary(), files[0]));
        }

        /// <summary>The tab with the compared objects and, beside them, the diff view of the selected one.</summary>
        public static TabPage Show(MainWindow window, string stOtherPath, List<ProjectComparison.Item> items)
        {
            // With MultiSelect off, the selection handler sees at most one item. HideSelection off
            // keeps that row marked while the diff view has focus.
            var list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
            list.Columns.Add("", 30);
            list.Columns.Add("Object", 260);
            list.Columns.Add("Type", 140);
            // Every item is listed, equal ones included (their mark is blank). Tag holds the item
            // for the selection handler.
            foreach (ProjectComparison.Item item in items)
                list.Items.Add(new ListViewItem(new[] { CompareOption.Mark(item.State), item.Path, item.ObjectType?.Name }) { Tag = item });
            var split = new SplitContainer { Dock = DockStyle.Fill };
            split.Panel1.Controls.Add(list);
            list.SelectedIndexChanged += (s, e) =>
            {
                // Clearing first keeps a single view in the right pane. An item without a viewer
                // shows the name of its State, and no selection shows an empty label.
                split.Panel2.Controls.Clear();
                var item = list.SelectedItems.Count == 1 ? (ProjectComparison.Item)list.SelectedItems[0].Tag : null;
                Control view = item?.Viewer?.Control ?? new Label { Text = item == null ? "" : item.State.ToString() };
                view.Dock = DockStyle.Fill;
                split.Panel2.Controls.Add(view);
            };
            // Each compare adds a new tab, even for a file compared before, and brings it to the
            // front.
            var page = new TabPage("Compare: " + Path.GetFileName(stOtherPath));
            page.Controls.Add(split);
            window.Documents.TabPages.Add(page);
            window.Documents.SelectedTab = page;
            return page;
        }
    }
}
