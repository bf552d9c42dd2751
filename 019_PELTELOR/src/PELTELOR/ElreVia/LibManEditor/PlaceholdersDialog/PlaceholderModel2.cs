/*
 * Table model for the placeholder dialog: five columns and one flat list of PlaceholderNode root
 * rows. Each row keeps the redirection the library manager has and a separate edited copy. Only
 * the redirection column accepts edits, and a row counts as changed when the edited copy differs
 * from the original. Changed raises a structure change, so views redraw after values are set
 * directly on the nodes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.LibManEditor.LibraryParameters;

namespace PELTELOR.ElreVia.LibManEditor.PlaceholdersDialog
{
    /// <summary>
    /// The placeholders of a library manager: default resolution, the resolution of the device,
    /// the redirection of the library manager (editable) and the library the placeholder resolves to.
    /// </summary>
    internal class PlaceholderModel2 : AbstractTreeTableModel
    {
        /// <summary>
        /// Must equal the position of the redirection column among the AddColumn calls (the fourth
        /// one, counting from zero).
        /// </summary>
        internal const int COLIDX_REDIRECTION = 3;

        internal PlaceholderModel2()
        {
            // The order of these calls fixes the column indices that GetValue switches on;
            // reordering them would show values under the wrong headers.
            UnderlyingModel.AddColumn(Strings.ProfilePlaceholder, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(Strings.DiffDefaultResolution, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(Strings.ColumnDeviceResolution, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(Strings.DiffRedirection, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(Strings.ColumnEffectiveResolution, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
        }

        /// <summary>
        /// Evaluated lazily on each enumeration; it casts every root child, so adding any other
        /// node type would make enumeration throw InvalidCastException.
        /// </summary>
        internal IEnumerable<PlaceholderNode> Nodes => Enumerable.Range(0, Sentinel.ChildCount).Select(i => (PlaceholderNode)Sentinel.GetChild(i));

        internal void AddNode(PlaceholderNode node)
        {
            // Every placeholder becomes a root node, so the tree shows a flat list.
            UnderlyingModel.AddRootNode(node);
        }

        /// <summary>
        /// Values of rows changed; the views show them anew.
        /// </summary>
        internal void Changed()
        {
            // A structure change, not a per-cell notification, so the views redraw every row.
            RaiseStructureChanged();
        }

        internal class PlaceholderNode : AbstractTreeTableNode
        {
            /// <summary>
            /// The base constructor receives null, so the node has no parent node of its own.
            /// </summary>
            internal PlaceholderNode(string stPlaceholderName, string stDefaultResolution, string stDeviceResolution, string stRedirection, string stResolution, string stResolutionInfo)
                : base(null)
            {
                PlaceholderName = stPlaceholderName;
                DefaultResolution = stDefaultResolution;
                DeviceResolution = stDeviceResolution;
                // Both start with the same value, so a new row is never Changed until SetValue
                // stores something different.
                Redirection = NewRedirection = stRedirection;
                Resolution = stResolution;
                ResolutionInfo = stResolutionInfo;
            }

            internal string PlaceholderName { get; }

            internal string DefaultResolution { get; }

            internal string DeviceResolution { get; }

            /// <summary>The redirection the library manager has.</summary>
            internal string Redirection { get; }

            /// <summary>The redirection as edited (null: none).</summary>
            internal string NewRedirection { get; set; }

            /// <summary>The library the placeholder resolves to now, or null.</summary>
            internal string Resolution { get; }

            internal string ResolutionInfo { get; }

            /// <summary>The device resolves the placeholder (its redirection is not updated).</summary>
            internal bool DevicePlaceholder { get; set; }

            /// <summary>
            /// Compares the two strings by value; for example, original null with the box set to "
            /// " stores null, so the row stays unchanged.
            /// </summary>
            internal bool Changed => NewRedirection != Redirection;

            public override object GetValue(int nColumnIndex)
            {
                switch (nColumnIndex)
                {
                    case 0: return PlaceholderName;
                    case 1: return DefaultResolution;
                    case 2: return DeviceResolution;
                    case COLIDX_REDIRECTION: return NewRedirection;
                    // Handles column 4 and any other index: with Resolution "X" and info "Y" it
                    // shows "X (Y)"; with Resolution null it shows only the info.
                    default: return Resolution == null ? ResolutionInfo : Resolution + " (" + ResolutionInfo + ")";
                }
            }

            public override bool IsEditable(int nColumnIndex) => nColumnIndex == COLIDX_REDIRECTION;

            public override void SetValue(int nColumnIndex, object value)
            {
                if (nColumnIndex == COLIDX_REDIRECTION)
                    NewRedirection = string.IsNullOrWhiteSpace(value as string) ? null : ((string)value).Trim();
            }
        }
    }
}
