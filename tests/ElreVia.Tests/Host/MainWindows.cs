using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PELTELOR.ElreVia.HostProgram;
using Xunit;

namespace ElreVia.Tests.Host
{
    /// <summary>The host program's main window for tests of the jobs reached from it: shown without
    /// blocking; disposing it closes the views it shows.</summary>
    internal static class MainWindows
    {
        public static MainWindow Show()
        {
            var window = new MainWindow();
            window.Show();
            Application.DoEvents();
            return window;
        }

        /// <summary>Opens the menus as a user does (they read their items then) and returns the item of that text.</summary>
        public static ToolStripMenuItem Item(MainWindow window, string stText)
        {
            foreach (ToolStripMenuItem menu in window.Menu.Items.OfType<ToolStripMenuItem>())
            {
                menu.ShowDropDown();
                menu.HideDropDown();
                ToolStripMenuItem item = menu.DropDownItems.OfType<ToolStripMenuItem>().FirstOrDefault(i => i.Text == stText);
                if (item != null)
                    return item;
            }
            Assert.Fail("No menu item " + stText);
            return null;
        }

        /// <summary>Presses a shortcut key in the window.</summary>
        public static void Press(MainWindow window, Keys keys)
        {
            Message message = Message.Create(window.Handle, 0x100, (IntPtr)(keys & Keys.KeyCode), IntPtr.Zero);
            typeof(Form).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[] { message, keys });
        }
    }
}
