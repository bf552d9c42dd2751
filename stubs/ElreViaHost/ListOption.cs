// --list: every registered component with its TypeGuid, class and the host interfaces it serves.
using System;
using System.Linq;
using PELTELOR.ElreVia.Core.ComponentModel;

namespace PELTELOR.ElreVia.HostProgram
{
    public class ListOption : HostOption
    {
        public override string Name => "--list";

        public override bool Batch => true;

        public override int Run(string[] arguments)
        {
            var hostAssembly = typeof(ComponentModel).Assembly;
            foreach (Type type in ComponentModel.Singleton.RegisteredTypes.OrderBy(t => t.FullName))
            {
                string served = string.Join(", ", type.GetInterfaces().Where(i => i.Assembly == hostAssembly).Select(i => i.Name).OrderBy(n => n));
                Console.WriteLine("{0:B} {1}{2}", ComponentModel.GetTypeGuid(type), type.FullName, served.Length > 0 ? " : " + served : "");
            }
            return 0;
        }
    }
}
