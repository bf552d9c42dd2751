// The main window's commands for the editor in front (the selected document tab): File > Print
// preview (the pages its print painter draws, as File > Print renders them, in a window) and
// Edit > Undo / Redo in editor (the editor's standard commands, e.g. of the task editors).
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Printing;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.HostProgram
{
    public class EditorCommandsExtension : IMainWindowExtension
    {
        /// <summary>The standard commands Edit > Undo and Redo.</summary>
        public static readonly Guid EDIT_UNDO = new Guid("{9ECCAF22-3293-4165-943E-88C2C40B4A58}");
        public static readonly Guid EDIT_REDO = new Guid("{871B29A1-9E9F-47f9-A5CE-D56C40976743}");

        public void Extend(MainWindow window)
        {
            ToolStripMenuItem file = window.GetMenu("File");
            var print = new ToolStripMenuItem("Print preview...", null, (s, e) => window.Guarded(() => PrintPreview(window)));
            file.DropDownItems.Add(print);
            file.DropDownOpening += (s, e) => print.Enabled = FrontView(window) is IPrintable;

            ToolStripMenuItem edit = window.GetMenu("Edit");
            var undo = new ToolStripMenuItem("Undo in editor", null, (s, e) => window.Guarded(() => FrontView(window)?.ExecuteStandardCommand(EDIT_UNDO))) { ShortcutKeys = Keys.Control | Keys.Shift | Keys.Z };
            var redo = new ToolStripMenuItem("Redo in editor", null, (s, e) => window.Guarded(() => FrontView(window)?.ExecuteStandardCommand(EDIT_REDO))) { ShortcutKeys = Keys.Control | Keys.Shift | Keys.Y };
            edit.DropDownItems.Add(undo);
            edit.DropDownItems.Add(redo);
            edit.DropDownOpening += (s, e) =>
            {
                IView view = FrontView(window);
                undo.Enabled = view != null && view.CanExecuteStandardCommand(EDIT_UNDO);
                redo.Enabled = view != null && view.CanExecuteStandardCommand(EDIT_REDO);
            };
            edit.DropDownClosed += (s, e) => undo.Enabled = redo.Enabled = true;
        }

        /// <summary>The view shown in the selected document tab, or null.</summary>
        public static IView FrontView(MainWindow window)
        {
            TabPage page = window.Documents.SelectedTab;
            if (page == null || !(Engine.Instance.Frame is Frame frame))
                return null;
            return frame.Views.LastOrDefault(v => v.Control != null && page.Contains(v.Control));
        }

        private static void PrintPreview(MainWindow window)
        {
            if (!(FrontView(window) is IPrintable printable))
                return;
            using (var preview = new Form { Text = "Print preview", Size = new Size(900, 760), StartPosition = FormStartPosition.CenterParent })
            {
                var pages = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, FlowDirection = FlowDirection.TopDown, WrapContents = false, BackColor = SystemColors.AppWorkspace };
                foreach (Bitmap page in PrintHelper.RenderPages(printable.CreatePrintPainter(0, 0)))
                    pages.Controls.Add(new PictureBox { Image = page, SizeMode = PictureBoxSizeMode.AutoSize, Margin = new Padding(12) });
                preview.Controls.Add(pages);
                preview.ShowDialog(window);
                foreach (PictureBox page in pages.Controls)
                    page.Image.Dispose();
            }
        }
    }
}
