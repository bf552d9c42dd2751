using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Interface to a single module instance object that can be used by other modules on a slot to specify the default instance of that slot.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleDefaultAllocation
    {
        /// <summary>
        /// File Path of the project object (project file or library compatibility file) of the module
        /// </summary>
        string DefaultModulePath { get; }
        /// <summary>
        /// Name of the module that is used as default within the project at DefaultModulePath.
        /// </summary>
        string DefaultModuleName { get; }
    }

    
    /// <summary>
    /// Interface to a single module instance object that can be used by other modules on a slot to specify the default instance of that slot.
    /// </summary>
    /// <remarks>
    /// Modules implementing this interface can influence other module's <see cref="IModuleSlotDecl2.DefaultChild">default child</see>
    /// (see also <see cref="IModule2.UpdateToplevelInfo"/>).
    /// </remarks>
    [ReleasedInterface]
    public interface IModuleDefaultAllocation2 : IModuleDefaultAllocation
    {
        /// <param name="mio">Module instance object, must not be null.
        /// This default module will be added to slots of the <see cref="IModuleInstanceObject"/>
        /// that slot has <see cref="ESlotOwnership.Child"/>.
        /// </param>
        void SetDefaultModuleInstance(IModuleInstanceObject mio);
    }

    /// <summary>
    /// Interface to a single module instance object that can be used by other modules on a slot to specify the default instance of that slot.
    /// </summary>
    /// <remarks>
    /// Modules implementing this interface can influence other module's <see cref="IModuleSlotDecl2.DefaultChild">default child</see>
    /// (see also <see cref="IModule2.UpdateToplevelInfo"/>).
    /// </remarks>
    [ReleasedInterface]
    public interface IModuleDefaultAllocation3 : IModuleDefaultAllocation2, IModuleDefaultAllocation
    {
        /// <summary>
        /// When true, the default instance cannot be deleted by the user.
        /// </summary>
        bool NotDeletable { get; }
    }
}
