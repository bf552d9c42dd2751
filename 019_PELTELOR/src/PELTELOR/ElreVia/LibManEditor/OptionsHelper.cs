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
    }
}
