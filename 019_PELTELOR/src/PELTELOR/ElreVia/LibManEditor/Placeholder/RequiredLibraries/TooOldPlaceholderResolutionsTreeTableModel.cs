/*
 * A tree-table model listing, as flat root rows, the placeholders whose library is older than
 * required. Each row carries its resolution and the new resolution chosen for it. Rows are added
 * through AddNode and read back through Nodes. After NewResolution values are set, Changed makes
 * the view redraw.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.LibManEditor.LibraryParameters;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.Placeholder.RequiredLibraries
{
    /// <summary>
    /// The placeholders that resolve to an older library than an object of the application
    /// requires: version in use, version required and the new resolution chosen.
    /// </summary>
    internal class TooOldPlaceholderResolutionsTreeTableModel : AbstractTreeTableModel
    {
        /// <summary>
        /// The four columns are created in the order of GetValue's indexes 0 to 3; reordering one
        /// without the other mismatches cells.
        /// </summary>
        internal TooOldPlaceholderResolutionsTreeTableModel()
        {
            UnderlyingModel.AddColumn(Strings.ProfilePlaceholder, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(Strings.ColumnVersionInUse, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(Strings.ColumnVersionRequired, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(Strings.ColumnNewResolution, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
        }

        /// <summary>
        /// The root rows are read from the sentinel in insertion order. The cast holds only because
        /// AddNode adds nothing but ResolutionNode objects.
        /// </summary>
        internal IEnumerable<ResolutionNode> Nodes => Enumerable.Range(0, Sentinel.ChildCount).Select(i => (ResolutionNode)Sentinel.GetChild(i));

        internal void AddNode(ResolutionNode node)
        {
            UnderlyingModel.AddRootNode(node);
        }

        internal void Changed()
        {
            // Raises a structure change, so the view reads every row's values again, including new
            // resolutions set directly on the nodes.
            RaiseStructureChanged();
        }

        internal class ResolutionNode : AbstractTreeTableNode
        {
            internal ResolutionNode(ITooOldPlaceholderResolution resolution)
                : base(null)
            {
                Resolution = resolution;
            }

            internal ITooOldPlaceholderResolution Resolution { get; }

            /// <summary>The display name the placeholder is to be redirected to, or null.</summary>
            internal string NewResolution { get; set; }

            public override object GetValue(int nColumnIndex)
            {
                // Indexes 0 to 2 come from the resolution; index 3 and any other index return
                // NewResolution.
                switch (nColumnIndex)
                {
                    case 0: return Resolution.PlaceholderName;
                    case 1: return Resolution.VersionInUse;
                    case 2: return Resolution.VersionRequired;
                    default: return NewResolution;
                }
            }
        }
    }
}
