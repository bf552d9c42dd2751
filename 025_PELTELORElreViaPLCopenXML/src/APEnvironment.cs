using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.PLCopenXML;

/// <summary>
/// Access to the services needed in the assembly.
/// </summary>
internal static class APEnvironment
{
    private static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());

    public static IEngine Engine => s_bag.Value.EngineProvider.Value;

    public static IObjectManager ObjectMgr => s_bag.Value.ObjectMgrProvider.Value;
}
