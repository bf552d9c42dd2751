using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Connection of an input or output.
    /// </summary>
    [ReleasedInterface]
    public interface IIoConnection
    {
        /// <summary>Kind of the connection.</summary>
        EIoConnectionType ConnectionType { get; }
        /// <summary>Returns the text shown to the user.</summary>
        string Display();
        /// <summary>Returns the persistent representation of the connection.</summary>
        string Serialize();
    }

    /// <summary>
    /// Direct connection to an input or output of another module instance.
    /// </summary>
    [ReleasedInterface]
    public interface IIoDirectConnection : IIoConnection
    {
        /// <summary>Path of the other module instance.</summary>
        string OtherInstancePath { get; }
        /// <summary>I/O id at the other module instance.</summary>
        string OtherIoId { get; }
    }

    /// <summary>
    /// List of direct connections.
    /// </summary>
    [ReleasedInterface]
    public interface IIoDirectConnectionList : IIoConnection
    {
        /// <summary>Contained direct connections.</summary>
        IEnumerable<IIoDirectConnection> DirectConnections { get; }
    }

    /// <summary>
    /// Mapping of an I/O declaration to a connection.
    /// </summary>
    [ReleasedInterface]
    public interface IIoMapping
    {
        /// <summary>Id of the I/O declaration.</summary>
        string DeclId { get; }
        /// <summary>Mapped connection.</summary>
        IIoConnection Connection { get; }
    }
}
