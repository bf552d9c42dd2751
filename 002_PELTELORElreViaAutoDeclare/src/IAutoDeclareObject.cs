namespace PELTELOR.ElreVia.AutoDeclare
{
  using System;

  /// <summary>
  /// An entry of the object box of the auto declare dialog: the object to declare the variable in.
  /// </summary>
  public interface IAutoDeclareObject
  {
    string Name { get; set; }

    Guid ObjectGuid { get; set; }
  }
}
