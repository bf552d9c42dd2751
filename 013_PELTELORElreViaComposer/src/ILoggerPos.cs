using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Position that a logged message refers to.
    /// </summary>
    [ReleasedInterface]
    public interface ILoggerPos { }

    /// <summary>
    /// Logger position inside an object.
    /// </summary>
    [ReleasedInterface]
    public interface ILoggerPosObject : ILoggerPos
    {
        /// <summary>Project handle.</summary>
        int Project { get; }
        /// <summary>Guid of the object.</summary>
        Guid ObjectGuid { get; }
        /// <summary>Position inside the object.</summary>
        long Position { get; }
        /// <summary>Length of the marked range.</summary>
        short Length { get; }
    }

    /// <summary>
    /// Logger position inside a subeditor of a module instance.
    /// </summary>
    [ReleasedInterface]
    public interface ILoggerPosSubeditor : ILoggerPos
    {
        /// <summary>Guid of the module instance.</summary>
        Guid ModuleInstanceGuid { get; }
        /// <summary>Guid of the subeditor.</summary>
        Guid SubeditorGuid { get; }
        /// <summary>Position inside the subeditor.</summary>
        uint Position { get; }
    }

    /// <summary>
    /// Logger position inside the module instance tree.
    /// </summary>
    [ReleasedInterface]
    public interface ILoggerPosTree : ILoggerPos
    {
        /// <summary>Guid of the module instance.</summary>
        Guid ModuleInstanceGuid { get; }
        /// <summary>Index of the slot.</summary>
        int SlotIndex { get; }
    }
}
