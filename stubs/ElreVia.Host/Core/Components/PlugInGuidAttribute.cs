// Stand-in for the IDE's plug-in identity attribute (PELTELOR.ElreVia.Core.Components). An assembly
// without it has the empty plug-in guid.
using System;
using System.Linq;
using System.Reflection;

namespace PELTELOR.ElreVia.Core.Components
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class PlugInGuidAttribute : Attribute
    {
        public PlugInGuidAttribute(string guid) { Guid = new Guid(guid); }

        public Guid Guid { get; }

        public static PlugInGuidAttribute FromAssembly(Assembly assembly)
            => assembly.GetCustomAttributes(typeof(PlugInGuidAttribute), false).Cast<PlugInGuidAttribute>().FirstOrDefault()
               ?? new PlugInGuidAttribute(Guid.Empty.ToString());
    }
}
