namespace PELTELOR.ElreVia.ScriptEngine.BasicFunctionality {

  using PELTELOR.ElreVia.Core.Components;

  /// <summary>
  /// A script object extended by the interface T.
  /// </summary>
  [ReleasedInterface]
  public interface IExtendedObject<T> {
  }

}
