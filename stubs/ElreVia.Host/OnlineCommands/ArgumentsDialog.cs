// Stand-in for the IDE's input of an online command's arguments in the window
// (PELTELOR.ElreVia.OnlineCommands): a text box for each argument of the command's batch form; OK
// hands over the texts.
using System;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.OnlineCommands
{
    public class ArgumentsDialog : Form
    {
        private readonly TextBox[] _boxes;

        public ArgumentsDialog(string stTitle, string[] labels, string[] values)
        {
            Text = stTitle;
            Width = 420;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            _boxes = new TextBox[labels.Length];
            for (int i = 0; i < labels.Length; i++)
            {
                table.Controls.Add(new Label { Text = labels[i], AutoSize = true, Anchor = AnchorStyles.Left }, 0, i);
                _boxes[i] = new TextBox { Text = i < values.Length ? values[i] : string.Empty, Dock = DockStyle.Fill };
                table.Controls.Add(_boxes[i], 1, i);
            }
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(table);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            Height = 100 + 30 * labels.Length;
        }

        /// <summary>Asks for the arguments; their texts, or null when cancelled.</summary>
        public static string[] Ask(string stTitle, string[] labels, params string[] values)
        {
            using (var dialog = new ArgumentsDialog(stTitle, labels, values))
                return dialog.ShowDialog(Core.ComponentModel.ComponentModel.Singleton.FrameForm?.Form) == DialogResult.OK
                    ? Array.ConvertAll(dialog._boxes, b => b.Text) : null;
        }
    }
}
