namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// A page that a plug-in adds to the library manager editor.
    /// </summary>
    public interface ILibManEditorExtensionPage
    {
        string Identifier { get; }
    }
}
