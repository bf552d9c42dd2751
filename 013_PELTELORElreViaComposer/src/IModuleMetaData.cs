using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using System.Drawing;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Meta-data of a language module.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleMetaData
    {
        /// <summary>
        /// Description of the function implemented by the module.
        /// </summary>
        string Description { get; }
        /// <summary>
        /// Category of the module (used for listing in dialogs).
        /// </summary>
        string Category { get; }
        /// <summary>
        /// Small icon displayed in the device tree.
        /// </summary>
        /// <remarks>Icon must have a size of exactly 16x16 pixels.</remarks>
        Icon SmallIcon { get; }
        /// <summary>
        /// Large icon displayed in the dialog to append new modules.
        /// </summary>
        /// <remarks>Icon must have a size of exactly 32x32 pixels.</remarks>
        Icon LargeIcon { get; }
        /// <summary>
        /// Prefix used when instance names are built.
        /// </summary>
        string InstPrefix { get; }
    }


    /// <summary>
    /// Extension of <see cref="IModuleMetaData"/> with default instance name support.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleMetaData2 : IModuleMetaData
    {
        /// <summary>
        /// Default instance name.
        /// </summary>
        /// <remarks>If the instance name collides with an existing instance-, type-, global variable- or function name, a number will be appended.</remarks>
        string DefaultInstName { get; }
    }

    /// <summary>
    /// Extension of <see cref="IModuleMetaData"/> with default URI support.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleMetaData3 : IModuleMetaData2
    {
        /// <summary>
        /// Default URIs.
        /// </summary>
        IList<String> URIs { get; }
    }
}
