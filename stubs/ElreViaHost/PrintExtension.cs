// File > Print in the main window: the view in front, if it can be printed, is painted page by page
// into PNG files (no printer is used) in a folder under the temporary folder; the folder is named.
using System.IO;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Printing;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.HostProgram
{
    public class PrintExtension : IMainWindowExtension
    {
        public void Extend(MainWindow window)
        {
            var print = new ToolStripMenuItem("Print", null, (s, e) => window.Guarded(Print)) { ShortcutKeys = Keys.Control | Keys.P };
            window.GetMenu("File").DropDownItems.Add(print);
        }

        private static void Print()
        {
            IView view = Engine.Instance.Frame.ActiveView ?? Engine.Instance.Frame.EditorViewInFront;
            if (!(view is IPrintable printable))
            {
                Engine.Instance.MessageService.Information("The view in front cannot be printed.");
                return;
            }
            string stFolder = Path.Combine(Path.GetTempPath(), "ElreVia.Print", Path.GetRandomFileName());
            string[] pages = PrintHelper.WritePages(printable.CreatePrintPainter(0, 0), stFolder);
            Engine.Instance.MessageService.Information(pages.Length + " page(s) written to " + stFolder);
        }
    }
}
