namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// The options of the library manager editor (kept for the run).
    /// </summary>
    internal static class OptionsHelper
    {
        /// <summary>
        /// The add-library dialog lists the libraries instead of grouping them by category.
        /// </summary>
        internal static bool LibraryBrowser2ListView { get; set; }

        /// <summary>
        /// Per library browser (by its persistency key): grouped by category, and in expert mode.
        /// </summary>
        internal static readonly System.Collections.Generic.Dictionary<System.Guid, System.Tuple<bool, bool>> LibraryBrowserModes
            = new System.Collections.Generic.Dictionary<System.Guid, System.Tuple<bool, bool>>();
    }
}
