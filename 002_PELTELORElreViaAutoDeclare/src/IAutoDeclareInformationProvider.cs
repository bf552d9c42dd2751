namespace PELTELOR.ElreVia.AutoDeclare
{
  /// <summary>
  /// An object that tells auto declare its own context.
  /// </summary>
  public interface IAutoDeclareInformationProvider
  {
    IAutoDeclareContext GetAutoDeclareContext();
  }
}
