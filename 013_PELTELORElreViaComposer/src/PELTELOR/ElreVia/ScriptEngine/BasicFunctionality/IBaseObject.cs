namespace PELTELOR.ElreVia.ScriptEngine.BasicFunctionality {

  using PELTELOR.ElreVia.Core.Components;

  /// <summary>
  /// Base of the script wrappers of host objects.
  /// </summary>
  [ReleasedInterface]
  public interface IBaseObject<T> {
  }

}
