using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Optional info of a top-level module that specifies where functions added by the module
    /// should be inserted into the device declaration.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleInstanceToplevelInfo {
        /// <summary>
        /// Specifies where function calls for this module instance should be inserted into
        /// a device declaration.
        /// </summary>
        string HomeLocation { get; }
        /// <summary>
        /// Returns the name of the EStandard task set in <see cref="IModuleInstanceToplevelInfoW.SetTaskName"/>.
        /// </summary>
        /// <param name="task">A <see cref="EStandardTask"/>.</param>
        /// <returns>Name of task</returns>
        string GetTaskName(EStandardTask task);
    }

    /// <summary>
    /// Optional info of a top-level module that specifies where functions added by the module
    /// should be inserted into the device declaration.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleInstanceToplevelInfo2 : IModuleInstanceToplevelInfo {
        /// <summary>
        /// Home location as stored, as opposed to the HomeLocation value that gets evaluated.
        /// </summary>
        string RawHomeLocation { get; }
    }

    /// <summary>
    /// Writable interface
    /// </summary>
    [ReleasedInterface]
    public interface IModuleInstanceToplevelInfoW : IModuleInstanceToplevelInfo{

        /// <summary>
        /// Set a new <see cref="IModuleInstanceToplevelInfo.HomeLocation"/>.
        /// </summary>
        /// <param name="st"><see cref="IModuleInstanceToplevelInfo.HomeLocation"/>.</param>
        void SetHomeLocation(string st);

        /// <summary>
        /// Assign a task name to a <see cref="EStandardTask"/>.
        /// The task with the name <paramref name="st"/> must exist in
        /// the corresponding <see cref="IModuleInstanceObject">device</see> in order to be executed.
        /// </summary>
        /// <param name="task">A <see cref="EStandardTask"/>, later <see cref="IModuleInstanceToplevelInfo.GetTaskName"/> will return a taskname</param>
        /// <param name="st">Name of task we want to execute the functions added by this module.</param>
        void SetTaskName(EStandardTask task, string st);
    }
}
