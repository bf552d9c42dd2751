// Stand-in for the IDE's context menu (PELTELOR.ElreVia.ControlsContrib.Menus): a Windows Forms
// context menu whose TrackPopup returns the command chosen (null when dismissed).
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.ControlsContrib.Menus
{
    public class PopupMenu
    {
        public List<MenuCommand> MenuCommands { get; } = new List<MenuCommand>();

        public MenuCommand TrackPopup(Point screenPosition)
        {
            MenuCommand chosen = null;
            using (ContextMenuStrip menu = new ContextMenuStrip())
            using (var closed = new System.Threading.ManualResetEvent(false))
            {
                foreach (MenuCommand command in MenuCommands)
                {
                    MenuCommand c = command;
                    ToolStripItem item = menu.Items.Add(c.Text);
                    item.Enabled = c.Enabled;
                    item.Click += (s, e) => chosen = c;
                }
                menu.Closed += (s, e) => closed.Set();
                menu.Show(screenPosition);
                while (!closed.WaitOne(10))
                    Application.DoEvents();
                Application.DoEvents();
            }
            return chosen;
        }
    }
}
