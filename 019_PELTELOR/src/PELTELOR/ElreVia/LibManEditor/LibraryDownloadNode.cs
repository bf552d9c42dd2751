using PELTELOR.ElreVia.LibManEditor.LibraryParameters;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// A missing library in the download dialog: whether it is to be downloaded, its name and
    /// the state of its download.
    /// </summary>
    internal class LibraryDownloadNode : AbstractTreeTableNode
    {
        internal LibraryDownloadNode(ILibraryDownloadItem item)
            : base(null)
        {
            Item = item;
            ShownState = item.DownloadState;
        }

        internal ILibraryDownloadItem Item { get; }

        internal bool Selected { get; set; } = true;

        /// <summary>
        /// The state the row shows (the item's state when it was last reported).
        /// </summary>
        internal ELibraryDownloadState ShownState { get; set; }

        public override object GetValue(int nColumnIndex)
        {
            switch (nColumnIndex)
            {
                case 0: return Selected ? "[x]" : "[ ]";
                case 1: return Item.Title + ", " + Item.Version + " (" + Item.Company + ")";
                default: return ShownState;
            }
        }
    }
}
