using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Instance of a module.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleInstance
    {
        /// <summary>
        /// Parent of this instance;
        /// </summary>
        IModuleInstance Parent { get; }
        /// <summary>
        /// Returns the object path of this module instance relative to
        /// its parent.
        /// </summary>
        string InstanceName { get; }
        /// <summary>
        /// Path of the language module this instance was created from.
        /// </summary>
        string ModulePath { get; }
        /// <summary>
        /// Guid that identifies this instance.
        /// </summary>
        Guid InstanceGuid { get; }
        /// <summary>
        /// Contains for each (top level) slot of the corresponding iec module one
        /// <see cref="ISlotInstance"/>;
        /// </summary>
        IEnumerable<ISlotInstance> Slots { get; }
        /// <summary>
        /// I/O mappings that are set; unmapped declarations have no entry.
        /// </summary>
        ICollection<IIoMapping> IoMapping { get; }
        /// <summary>
        /// Instance references that are set, one set per reference declaration.
        /// </summary>
        ICollection<IModuleInstRef> InstReferences { get; }
        /// <summary>
        /// Parameter values that are set; parameters in the not-set state are absent.
        /// </summary>
        ICollection<IParamValue> ParameterValues { get; }
        /// <summary>
        /// Top-level info; for an instance without it this can be absent.
        /// </summary>
        IModuleInstanceToplevelInfo ToplevelInfo { get; }

        /// <summary>
        /// Gets the instance data with a specific instance data persistence ID.
        /// </summary>
        /// <remarks>
        /// With this function you can get instance data of instances of slots of this instance as well.
        /// For example:
        /// <c>myInstanceObject.GetInstanceData("myInstance.mySlot@1.myDeviceInstance@2", "MyData")</c>
        /// returns the "MyData"-instance data of the device instance with path "myInstance.mySlot@1.myDeviceInstance@2".
        /// </remarks>
        /// <param name="stExtensionPrefix">the instance path relative to the module instance the data is to be retrieved of, can be null</param>
        /// <param name="stDataId">the instance data persistence id. This id must be equal to the data id specified in the composer module definition</param>
        /// <returns>desired instance data or null</returns>
        IInstanceData GetInstanceData(String stExtensionPrefix, String stDataId);
        /// <summary>
        /// Enumerates all instance data objects stored at this instance.
        /// </summary>
        IEnumerable<IInstanceData> EnumInstanceData();
    }
}
