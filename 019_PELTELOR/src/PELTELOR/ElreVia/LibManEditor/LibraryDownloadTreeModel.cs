/*
 * Holds the rows of the download dialog, one root row per missing library, in the order given. The
 * three columns match the column indices 0, 1 and 2 that LibraryDownloadNode answers. The
 * controller reads the rows back through Nodes and calls Changed after each change of check or
 * state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// The missing libraries of a library manager, one row each.
    /// </summary>
    internal class LibraryDownloadTreeModel : AbstractTreeTableModel
    {
        internal LibraryDownloadTreeModel(IEnumerable<ILibraryDownloadItem> items)
        {
            UnderlyingModel.AddColumn(Strings.ColumnDownload, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(Strings.ColumnLibrary, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(Strings.ColumnState, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            foreach (ILibraryDownloadItem item in items)
                UnderlyingModel.AddRootNode(new LibraryDownloadNode(item));
        }

        /// <summary>
        /// Only LibraryDownloadNode rows are added, so the cast holds; the sequence is built anew
        /// on each enumeration.
        /// </summary>
        internal IEnumerable<LibraryDownloadNode> Nodes => Enumerable.Range(0, Sentinel.ChildCount).Select(i => (LibraryDownloadNode)Sentinel.GetChild(i));

        /// <summary>
        /// A structure change makes the view redraw all rows, including their check marks and
        /// states.
        /// </summary>
        internal void Changed()
        {
            RaiseStructureChanged();
        }
    }
}
