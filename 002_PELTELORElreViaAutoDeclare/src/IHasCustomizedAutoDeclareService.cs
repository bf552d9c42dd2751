namespace PELTELOR.ElreVia.AutoDeclare
{
  /// <summary>
  /// An editor that declares variables its own way.
  /// </summary>
  public interface IHasCustomizedAutoDeclareService
  {
    /// <summary>
    /// The editor's auto declare service, or null for the default one.
    /// </summary>
    IAutoDeclareService GetCustomizedAutoDeclareService();
  }
}
