namespace PELTELOR.ElreVia.AutoDeclare
{
  using System;

  /// <summary>
  /// Where an identifier is looked up: the application, the POU and the action (or method) in it.
  /// </summary>
  public interface IAutoDeclareContext
  {
    Guid ApplicationGuid { get; }

    string PouName { get; }

    string ActionName { get; }
  }
}
