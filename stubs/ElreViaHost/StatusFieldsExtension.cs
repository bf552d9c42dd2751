// The main window's status fields: every registered IStatusField gets a label in the status bar,
// shown while the field is visible; the fields are read again on each tick of the window's timer
// (a field may fill its values in the background); a double-click runs the field's command.
using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.HostProgram
{
    public class StatusFieldsExtension : IMainWindowExtension
    {
        public void Extend(MainWindow window)
        {
            var model = ComponentModel.Singleton;
            foreach (Type type in model.FindImplementations(typeof(IStatusField)))
            {
                var label = new ToolStripStatusLabel { Visible = false };
                window.StatusBar.Items.Add(label);
                window.Guarded(() =>
                {
                    var field = (IStatusField)model.CreateInstance(type);
                    Read(field, label);
                    // a field that fails is reported once and read no more
                    EventHandler tick = null;
                    tick = (s, e) => window.Guarded(() =>
                    {
                        window.Timer.Tick -= tick;
                        Read(field, label);
                        window.Timer.Tick += tick;
                    });
                    window.Timer.Tick += tick;
                    label.DoubleClickEnabled = true;
                    label.DoubleClick += (s, e) =>
                    {
                        if (field.DoubleClickCommand is IStandardCommand command)
                            window.Execute(command);
                    };
                });
            }
        }

        /// <summary>Shows the field's current values in its label.</summary>
        private static void Read(IStatusField field, ToolStripStatusLabel label)
        {
            label.Width = field.Width;
            bool bVisible = field.Visible;
            label.Visible = bVisible;
            if (!bVisible)
                return;
            if (field is ITextStatusField text)
            {
                label.Text = text.Text;
                label.ForeColor = text.ForeColor;
                label.BackColor = text.BackColor;
            }
            if (field is IHasToolTip tip)
                label.ToolTipText = tip.ToolTipText;
        }
    }
}
