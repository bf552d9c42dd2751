/*
 * Mirrors the library and list nodes of the parameter table as a two-level tree of check boxes for
 * choosing what to export. The constructor wraps each given library and each of its children in an
 * ExportNode, and every node starts checked, so a dialog left unchanged exports every list.
 * Checking a node through SetValue pushes its state down to its lists and then recomputes the
 * state of its library. CheckedLists walks the libraries' children and returns the Source of each
 * checked list node.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.LibManEditor.LibraryParameters.Export
{
    /// <summary>
    /// The libraries and parameter lists to choose for the export: a list is checked or not, a
    /// library is checked, grayed (some of its lists) or unchecked.
    /// </summary>
    internal class LibraryParameterExportTreeTableModel : AbstractTreeTableModel
    {
        internal LibraryParameterExportTreeTableModel(IEnumerable<AbstractTreeTableNode> rootNodes)
        {
            // Column 0 holds the check text from GetValue, and column 1 holds the name of the
            // wrapped node.
            UnderlyingModel.AddColumn(Strings.ColumnExport, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(Strings.ColumnName, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            foreach (AbstractTreeTableNode library in rootNodes)
            {
                // Library wrappers get no parent, so they become root nodes, while each list
                // wrapper is attached to its library by its constructor.
                var node = new ExportNode(null, library);
                foreach (AbstractTreeTableNode list in library.Children)
                    new ExportNode(node, list);
                UnderlyingModel.AddRootNode(node);
            }
        }

        /// <summary>
        /// The parameter lists checked.
        /// </summary>
        internal IEnumerable<LibraryParameterTreeTableModel.ListNode> CheckedLists => Enumerable.Range(0, Sentinel.ChildCount)
            .SelectMany(i => ((ExportNode)Sentinel.GetChild(i)).Children.Cast<ExportNode>())
            .Where(n => n.State == EThreeCheckedStates.Checked).Select(n => (LibraryParameterTreeTableModel.ListNode)n.Source);

        internal void Changed()
        {
            RaiseStructureChanged();
        }

        internal class ExportNode : AbstractTreeTableNode
        {
            internal ExportNode(ExportNode parent, AbstractTreeTableNode source)
                : base(parent)
            {
                Source = source;
            }

            /// <summary>The node of the parameter table.</summary>
            internal AbstractTreeTableNode Source { get; }

            internal EThreeCheckedStates State { get; private set; } = EThreeCheckedStates.Checked;

            public override object GetValue(int nColumnIndex)
            {
                // Column 1 shows column 0 of the wrapped node, which is its name. Every other
                // column shows the check text, e.g. "[~]" for a library with only some of its
                // lists checked.
                if (nColumnIndex == 1)
                    return Source.GetValue(0);
                return State == EThreeCheckedStates.Checked ? "[x]" : State == EThreeCheckedStates.CheckedLightGrayed ? "[~]" : "[ ]";
            }

            /// <summary>
            /// Only the check column can be edited; the name column is read-only.
            /// </summary>
            public override bool IsEditable(int nColumnIndex) => nColumnIndex == 0;

            /// <summary>
            /// Checks or unchecks the node with its lists; a library shows whether its lists are checked.
            /// </summary>
            public override void SetValue(int nColumnIndex, object value)
            {
                // The value must be a bool. A direct change never produces the grayed state, which
                // only comes from recomputing a library.
                EThreeCheckedStates state = (bool)value ? EThreeCheckedStates.Checked : EThreeCheckedStates.Unchecked;
                State = state;
                foreach (ExportNode child in Children)
                    child.State = state;
                if (ParentNode is ExportNode library)
                {
                    // Only a list has an ExportNode parent. Example: for a library with three
                    // lists of which one is unchecked, neither condition holds, so the library
                    // turns grayed.
                    bool bAll = library.Children.Cast<ExportNode>().All(n => n.State == EThreeCheckedStates.Checked);
                    bool bNone = library.Children.Cast<ExportNode>().All(n => n.State == EThreeCheckedStates.Unchecked);
                    library.State = bAll ? EThreeCheckedStates.Checked : bNone ? EThreeCheckedStates.Unchecked : EThreeCheckedStates.CheckedLightGrayed;
                }
            }
        }
    }
}
