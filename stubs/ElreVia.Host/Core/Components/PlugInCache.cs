// Stand-in for the IDE's plug-in cache (PELTELOR.ElreVia.Core.Components): the installed plug-ins and
// their descriptions. The host installs no plug-ins of its own; the host program or a test registers
// the descriptions it wants the parts to see.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.Core.Components
{
    public class PlugInCache
    {
        private readonly Dictionary<PlugInName, PlugInInformation> _plugIns = new Dictionary<PlugInName, PlugInInformation>();

        public void Register(PlugInName name, PlugInInformation information) => _plugIns[name] = information;

        public void Unregister(PlugInName name) => _plugIns.Remove(name);

        public Guid[] GetPlugInsFast() => _plugIns.Keys.Select(n => n.Guid).Distinct().ToArray();

        public Version[] GetPlugInVersionsFast(Guid guid) => _plugIns.Keys.Where(n => n.Guid == guid).Select(n => n.Version).ToArray();

        public PlugInInformation GetPlugInInformation(PlugInName name) => _plugIns.TryGetValue(name, out PlugInInformation info) ? info : null;
    }
}
