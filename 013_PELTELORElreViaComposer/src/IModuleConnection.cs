using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Kind of ownership.
    /// </summary>
    public enum ESlotOwnership {
        /// <summary>Unknown.</summary>
        None,
        /// <summary>Instance is a child.</summary>
        Child,
        /// <summary>Instance is a parameter.</summary>
        Param,
        /// <summary>Instance is an I/O connection.</summary>
        Io,
        /// <summary>Instance references another module.</summary>
        Ref
    };

    /// <summary>
    /// Connection of a <see cref="IModuleInstance">module instance</see> to a <see cref="IModuleInstanceObject"/>.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleConnection {
        /// <summary>
        /// How the target instance is held by the connected object: as a child, a parameter, an I/O
        /// connection or a reference.
        /// </summary>
        ESlotOwnership Ownership { get; }
        /// <summary>
        /// Module instance at the other end of the connection.
        /// </summary>
        IModuleInstance Target { get; }
    }
}
