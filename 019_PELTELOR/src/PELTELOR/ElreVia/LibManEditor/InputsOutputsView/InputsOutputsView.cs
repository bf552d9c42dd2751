/*
 * Shows a link caption and a hint label above a tree table that fills the rest of the control. The
 * view creates its own InputsOutputsController and hands itself to it as the listener. From then
 * on the controller drives the view through SetCaption, SetHint, SetVisible and SetTableModel. A
 * click on a caption link goes back to the current caption provider as the index of that link.
 */
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.LibManEditor.InputsOutputsView
{
    /// <summary>
    /// The inputs, in/outs and outputs of the selected object of a library, under a caption with
    /// links to the types used; a hint where there is no declaration.
    /// </summary>
    internal class InputsOutputsView : UserControl, IInputsOutputsModelListener
    {
        private readonly LinkLabel _caption = new LinkLabel { Dock = DockStyle.Top, AutoSize = false, Height = 22 };
        private readonly Label _hint = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 22, Visible = false };
        private readonly TreeTableView _table = new TreeTableView { Dock = DockStyle.Fill };
        private ILinkLabelControlContentProvider _captionContent;

        internal InputsOutputsView()
        {
            // Docked controls are laid out starting from the last one added. So the caption takes
            // the top edge first, the hint docks just below it, and the table fills whatever space
            // is left.
            Controls.Add(_table);
            Controls.Add(_hint);
            Controls.Add(_caption);
            // The index in Links matches the order of the provider's LinkAreas, because SetCaption
            // adds them in that order. While no provider is set, clicks are ignored.
            _caption.LinkClicked += (s, e) => _captionContent?.LinkClicked(_caption.Links.IndexOf(e.Link));
            // The controller is created only after the child controls exist, because it may call
            // back into the view at once.
            ViewListener = new InputsOutputsController(this);
        }

        internal IInputsOutputsViewListener ViewListener { get; }

        internal ITreeTableModel TableModel => _table.Model;

        internal LinkLabel Caption => _caption;

        public void SetVisible(EEditorPosition eEditorPosition, bool bVisible)
        {
            // Only the hint has a visibility switch here; requests for any other position are
            // ignored.
            if (eEditorPosition == EEditorPosition.Hint)
                _hint.Visible = bVisible;
        }

        public void SetCaption(ILinkLabelControlContentProvider captionContentProvider)
        {
            _captionContent = captionContentProvider;
            // Old links are cleared before the new text is set. With a null provider the caption
            // is left empty and has no links.
            _caption.Links.Clear();
            _caption.Text = captionContentProvider?.Text ?? string.Empty;
            foreach (LinkArea link in captionContentProvider?.Links ?? new LinkArea[0])
                _caption.Links.Add(link.Start, link.Length);
        }

        public void SetHint(string stHint)
        {
            _hint.Text = stHint;
        }

        public void SetTableModel(InputsOutputsTreeTableModel tableModel)
        {
            _table.Model = tableModel;
            // Every new model is shown with all of its nodes expanded.
            _table.ExpandAll();
        }

        public Control FocusNode(ITreeTableNode node)
        {
            TreeTableViewNode viewNode = _table.GetViewNode(node);
            if (viewNode != null)
            {
                viewNode.EnsureVisible();
                viewNode.Selected = true;
            }
            // The table is returned even when the node has no view node, so the caller can still
            // move focus to it.
            return _table;
        }
    }
}
