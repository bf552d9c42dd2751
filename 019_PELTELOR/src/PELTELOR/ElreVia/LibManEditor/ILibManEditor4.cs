namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// The library manager editor with extension pages.
    /// </summary>
    public interface ILibManEditor4 : ILibManEditor3
    {
        /// <summary>
        /// The identifier of the extension page shown, or null for the library tree.
        /// </summary>
        string SelectedExtensionPageIdentifier { get; set; }
    }
}
