using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Interface to inform the language modell about connections which should be monitored
    /// </summary>
    [ReleasedInterface]
    public interface ICFCMonitoringConnection
    {
        /// <summary>
        /// Gets / Sets the connection which value should be monitored
        /// </summary>
        long ConnectionId { get; set; }

        /// <summary>
        /// Gets / Sets the type of the monitored connection
        /// </summary>
        TypeClass TypeClass { get; set; }

        /// <summary>
        /// Gets / Sets the value of the given connection if <see cref="ICFCMonitoringConnection.OnlineVarRef"/> is set.
        /// Otherwise this field is ignored.
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// Gets / Sets the <see cref="IOnlineVarRef"/> of the given connection.
        /// If set, the <see cref="ICFCMonitoringConnection.Value"/> field will be read.
        /// Otherwise the value will be read from the online session.
        /// </summary>
        IOnlineVarRef OnlineVarRef { get; set; }
    }
}
