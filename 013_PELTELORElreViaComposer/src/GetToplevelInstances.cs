using PELTELOR.ElreVia.Core.Components;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Supplies the toplevel module instances.
    /// </summary>
    [ReleasedDelegate]
    public delegate IEnumerable<IModuleInstance> GetToplevelInstances();
}
