/*
 * Shows a modal table of the import problems, one row per line: file, line number, issue and the
 * line's text. Its Close button is both the accept and the cancel button, so Enter and Escape both
 * close it. Issues returns the rows as short texts.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.LibManEditor.LibraryParameters.Import
{
    /// <summary>
    /// The lines of the imported files that were not taken over, each with its issue.
    /// </summary>
    internal class ImportSummaryDialog : Form
    {
        /// <summary>
        /// The list is added before the button, so it fills the space that the bottom-docked Close
        /// button leaves.
        /// </summary>
        private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.Nonclickable };

        internal ImportSummaryDialog(IEnumerable<(string, int, EImportIssue, string)> issues)
        {
            Text = Strings.ImportSummaryCaption;
            Size = new Size(720, 320);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            _list.Columns.Add(Strings.ColumnFile, 220);
            _list.Columns.Add(Strings.ColumnLine, 50);
            _list.Columns.Add(Strings.ColumnIssue, 160);
            _list.Columns.Add(Strings.ColumnText, 260);
            foreach ((string stFile, int nLine, EImportIssue issue, string stText) in issues)
                _list.Items.Add(new ListViewItem(new[] { stFile, nLine.ToString(), issue.ToString(), stText }));
            var close = new Button { Text = Strings.Close, DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(_list);
            Controls.Add(close);
            AcceptButton = CancelButton = close;
        }

        /// <summary>
        /// The issues shown, one text a line: file, line and issue.
        /// </summary>
        internal IEnumerable<string> Issues
        {
            get
            {
                // Each text has the form file:line issue, e.g. "a.csv:3 VariableNotFound".
                foreach (ListViewItem item in _list.Items)
                    yield return item.SubItems[0].Text + ":" + item.SubItems[1].Text + " " + item.SubItems[2].Text;
            }
        }
    }
}
