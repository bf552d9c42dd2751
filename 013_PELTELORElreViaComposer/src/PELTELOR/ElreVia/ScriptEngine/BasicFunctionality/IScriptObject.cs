namespace PELTELOR.ElreVia.ScriptEngine.BasicFunctionality {

  using PELTELOR.ElreVia.Core.Components;

  /// <summary>
  /// An object of the project as scripts see it.
  /// </summary>
  [ReleasedInterface]
  public interface IScriptObject {
  }

}
