using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Index access to an instance (e.g. an array element).
    /// </summary>
    [ReleasedInterface]
    public interface IIndexAccess : IInstanceAccess
    {
        /// <summary>Accessed instance.</summary>
        IInstanceAccess Base { get; }
        /// <summary>Indices of the access.</summary>
        IList<long> Indices { get; }
    }

    /// <summary>
    /// Member access to an instance.
    /// </summary>
    [ReleasedInterface]
    public interface IMemberAccess : IInstanceAccess
    {
        /// <summary>Left side of the access.</summary>
        IInstanceAccess Left { get; }
        /// <summary>Right side of the access.</summary>
        IInstanceAccess Right { get; }
    }
}
