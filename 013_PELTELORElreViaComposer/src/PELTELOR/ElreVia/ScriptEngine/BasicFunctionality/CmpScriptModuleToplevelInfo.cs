/*
 * Describes a script module's top-level settings through a read-only interface and a writable
 * extension; both are equatable against the read-only type, so any two instances compare by their
 * shared view.
 */
namespace PELTELOR.ElreVia.ScriptEngine.BasicFunctionality {

  using System;
  using System.Collections.Generic;
  using PELTELOR.ElreVia.Core.ApplicationManagement;
  using PELTELOR.ElreVia.Core.Components;

  #region Implementation of IScriptModuleToplevelInfo

  [ReleasedInterface]
  public interface IScriptModuleToplevelInfo : IEquatable<IScriptModuleToplevelInfo> {
    string get_home();
    string gvl_name { get; }
    IScriptModuleStdTaskInfo get_standard_task_high();
    IScriptModuleStdTaskInfo get_standard_task_medium();
    IScriptModuleStdTaskInfo get_standard_task_low();
    IList<IScriptModuleCustomTaskInfo> custom_tasks { get; }
    IList<string> pragmas { get; }
  }

  [ReleasedInterface]
  public interface IScriptModuleToplevelInfoInstance : IScriptModuleToplevelInfo, IEquatable<IScriptModuleToplevelInfo> {
    void set_home(string stHome);
    /// <summary>
    /// Only a task name goes in, while get_standard_task_high hands back an
    /// IScriptModuleStdTaskInfo; the medium and low pairs follow the same pattern.
    /// </summary>
    void set_standard_task_high(string stTaskName);
    void set_standard_task_medium(string stTaskName);
    void set_standard_task_low(string stTaskName);
  }

  #endregion

}
