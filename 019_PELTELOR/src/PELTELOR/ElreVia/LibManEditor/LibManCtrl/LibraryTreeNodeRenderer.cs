using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
    /// <summary>
    /// Shows the name column of the library tree: the node text, with the state when the library
    /// is not simply available.
    /// </summary>
    internal class LibraryTreeNodeRenderer : LabelTreeTableViewRenderer
    {
        internal static readonly LibraryTreeNodeRenderer Instance = new LibraryTreeNodeRenderer();

        private LibraryTreeNodeRenderer()
            : base(false)
        {
        }

        protected override string ConvertToString(object value)
        {
            LibraryTreeNodeData data = value as LibraryTreeNodeData;
            if (data?.Info == null)
                return base.ConvertToString(value);
            string stText = data.Info.NodeText;
            if (data.Info.State != LibraryState.Available)
                stText += " [" + data.Info.State + "]";
            if (data.Info.ErrorState != LibraryErrorState.NoError)
                stText += " [" + data.Info.ErrorState + "]";
            return stText;
        }
    }
}
