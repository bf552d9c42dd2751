using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Extension of <see cref="ICFCElement"/> including method for getting connections.
    /// </summary>
    /// <remarks>
    /// For the general extension interface, see also <see cref="ICFCElement"/>.
    /// </remarks>
    [ReleasedInterface]
    public interface ICFCElement3 : ICFCElement2
    {
        /// <summary>
        /// Get the CFCConnections of this element
        /// </summary>
        /// <returns>The CFCConnections of this element</returns>
        IEnumerable<ICFCConnection> GetConnections();
    }
   
}
