using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
    /// <summary>
    /// The library tree of the editor: the top-level libraries and placeholders of the library
    /// manager, each with its dependencies below, ordered by node text.
    /// </summary>
    public class LibraryTreeModel : AbstractTreeTableModel
    {
        private readonly ILibManViewListener _viewListener;

        internal LibraryTreeModel(ILibManViewListener viewListener, LibraryInfoTable libInfoTable)
        {
            _viewListener = viewListener;
            LibInfoTable = libInfoTable;
            UnderlyingModel.AddColumn(Strings.ColumnLibrary, HorizontalAlignment.Left, LibraryTreeNodeRenderer.Instance, null, true);
            UnderlyingModel.AddColumn(Strings.ColumnNamespace, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(Strings.ColumnEffectiveVersion, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            Fill();
        }

        public LibraryInfoTable LibInfoTable { get; }

        /// <summary>
        /// The library manager object the editor shows (read only).
        /// </summary>
        public ILibManObject9 GetLibManObject()
        {
            return _viewListener.GetLibManObject(false);
        }

        private void Fill()
        {
            UnderlyingModel.ClearRootNodes();
            ILibManObject9 libMan = GetLibManObject();
            if (libMan == null)
                return;
            var nodes = libMan.GetAllLibraries(false).Select(item => new LibraryTreeNode(this, null, item.Id)).ToArray();
            Array.Sort(nodes, LibraryTreeNodeComparer.Instance);
            foreach (LibraryTreeNode node in nodes)
                UnderlyingModel.AddRootNode(node);
        }

        /// <summary>
        /// The node of the item: a top-level node, else the first node of it among the dependencies.
        /// </summary>
        public ITreeTableNode FindNode(long nItemId)
        {
            var queue = new Queue<ITreeTableNode>();
            for (int i = 0; i < Sentinel.ChildCount; i++)
                queue.Enqueue(Sentinel.GetChild(i));
            while (queue.Count > 0)
            {
                ITreeTableNode node = queue.Dequeue();
                if (node is LibraryTreeNode libraryNode && libraryNode.ItemId == nItemId)
                    return node;
                for (int i = 0; i < node.ChildCount; i++)
                    queue.Enqueue(node.GetChild(i));
            }
            return null;
        }

        /// <summary>
        /// The item changed: its dependencies are read again and the views show it anew.
        /// </summary>
        public void ModifyItem(long nItemId)
        {
            (FindNode(nItemId) as LibraryTreeNode)?.InvalidateChildNodes();
            RaiseStructureChanged();
        }

        public new void RaiseChanged(TreeTableModelEventArgs e)
        {
            RaiseStructureChanged();
        }
    }
}
