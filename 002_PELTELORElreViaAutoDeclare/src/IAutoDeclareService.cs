namespace PELTELOR.ElreVia.AutoDeclare
{
  using PELTELOR.ElreVia.Core.Views;

  /// <summary>
  /// Declares the identifier at a position of an editor.
  /// </summary>
  public interface IAutoDeclareService
  {
    /// <summary>
    /// Declares the undeclared identifier at the position (or in the selection) of the editor.
    /// With bShowDialog the user may change the proposal first; preselectedObject, if given, is
    /// the object to declare it in.
    /// </summary>
    void Invoke(IEditorView editorView, long nPosition, int nLength, bool bShowDialog, IAutoDeclareObject preselectedObject);
  }
}
