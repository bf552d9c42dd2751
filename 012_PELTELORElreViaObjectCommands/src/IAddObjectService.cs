namespace PELTELOR.ElreVia.ObjectCommands {

    using System;

    /// <summary>
    /// Adds a new object of a type below a parent, as the "Add object" command does (for example
    /// a global variable list that auto declare creates).
    /// </summary>
    public interface IAddObjectService {

        /// <summary>
        /// Asks for the name (and the settings of the type) and adds the object; its guid, or
        /// Guid.Empty when the user cancelled.
        /// </summary>
        Guid AddObject(int nProjectHandle, Guid parentObjectGuid, Guid objectTypeGuid);
    }
}
