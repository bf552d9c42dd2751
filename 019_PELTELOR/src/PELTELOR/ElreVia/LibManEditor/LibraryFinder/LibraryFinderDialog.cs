/*
 * Windows Forms view of the library summary, which builds its controller with itself as the model
 * listener. The controller is initialized in the constructor and sets the model and the enabling
 * of Show occurrences through this form. Selection changes go to the controller, and the button
 * asks it to show the occurrences before closing.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.LibraryFinder
{
    /// <summary>
    /// The summary of the library manager: each library with the places it is used. "Show
    /// occurrences" selects the places of the selected row in the editor and closes the dialog.
    /// </summary>
    internal class LibraryFinderDialog : Form, ILibraryFinderModelListener
    {
        private readonly TreeTableView _tree = new TreeTableView { Dock = DockStyle.Fill };
        private readonly Button _showButton = new Button { Text = Strings.ShowOccurrences, AutoSize = true };
        private readonly LibraryFinderController _controller;

        internal LibraryFinderDialog(IEnumerable<ILibManNode> rootNodes, ILibraryFinderConsumer consumer)
        {
            Text = Strings.SummaryDialogCaption;
            Size = new Size(620, 420);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            var close = new Button { Text = Strings.Close, DialogResult = DialogResult.Cancel, AutoSize = true };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            // With right-to-left flow, Close sits at the right and Show occurrences to its left.
            buttons.Controls.AddRange(new Control[] { close, _showButton });
            Controls.Add(_tree);
            Controls.Add(buttons);
            CancelButton = close;
            _controller = new LibraryFinderController(this);
            _controller.Initialize(rootNodes, consumer);
            // Only a selection of exactly one row is passed on; none, several, or a row of another
            // type gives null.
            _tree.SelectionChanged += (s, e) => _controller.NodeSelected(_tree.SelectedNodes.Count == 1 ? _tree.GetModelNode(_tree.SelectedNodes[0]) as LibraryFinderTreeTableNode : null);
            _showButton.Click += (s, e) =>
            {
                _controller.ShowOccurrences();
                // Setting the dialog result closes the modal form after the occurrences are shown.
                DialogResult = DialogResult.OK;
            };
        }

        public void SetTableModel(LibraryFinderTreeTableModel tableModel)
        {
            _tree.Model = tableModel;
        }

        public void SetEnabled(EEditorPosition eEditorPosition, bool bEnable)
        {
            if (eEditorPosition == EEditorPosition.ShowOccurrences)
                _showButton.Enabled = bEnable;
        }
    }
}
