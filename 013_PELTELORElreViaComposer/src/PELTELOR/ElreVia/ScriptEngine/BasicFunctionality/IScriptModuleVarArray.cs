namespace PELTELOR.ElreVia.ScriptEngine.BasicFunctionality {

  using System;
  using System.Collections.Generic;
  using PELTELOR.ElreVia.Core.Components;

  #region Implementation of IScriptModuleVarArray

  [ReleasedInterface]
  public interface IScriptModuleVarArray : IEquatable<IScriptModuleVarArray> {
    string id { get; }
    string type { get; }
    string var_path { get; }
    /// <summary>
    /// Path of the variable that holds the array size, separate from var_path.
    /// </summary>
    string array_size_var_path {get;}
    IList<string> pragmas { get; }
    string instance_name {get;}
  }

  #endregion

}
