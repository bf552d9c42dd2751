using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Set of <see cref="IModuleInstance"/> references for one declaration.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleInstRef
    {
        /// <summary>
        /// Id of the instance reference declaration that these references satisfy.
        /// </summary>
        string DeclId { get; }
        ///<summary>The relative paths of the referenced instances</summary>
        IList<string> Instances { get; }
    }
}
