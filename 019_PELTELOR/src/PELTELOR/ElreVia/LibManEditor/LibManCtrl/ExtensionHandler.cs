namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
    /// <summary>
    /// The extension pages of the editor. No plug-in adds one in this build, so the library tree
    /// always answers.
    /// </summary>
    internal class ExtensionHandler
    {
        private readonly LibManControl _editor;

        internal ExtensionHandler(LibManControl editor)
        {
            _editor = editor;
        }

        internal string SelectedExtensionPageIdentifier { get; set; }

        internal void CreateExtensions()
        {
            SelectedExtensionPageIdentifier = null;
        }

        internal void Reload()
        {
        }

        internal void Save(bool bCommit)
        {
        }

        /// <summary>
        /// False: no extension page holds the selection.
        /// </summary>
        internal bool GetSelection(out long nPosition, out int nLength)
        {
            nPosition = -1;
            nLength = 0;
            return false;
        }

        internal bool Select(int nLength, long nItemId)
        {
            return false;
        }
    }
}
