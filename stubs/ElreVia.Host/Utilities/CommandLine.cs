// Stand-in for the IDE's command line of the process (PELTELOR.ElreVia.Utilities): switches are
// arguments starting with '-' or '/'.
using System;
using System.Linq;

namespace PELTELOR.ElreVia.Utilities
{
    public class CommandLine
    {
        private readonly string[] _args = Environment.GetCommandLineArgs();

        public bool ContainsSwitch(string stSwitch)
        {
            return _args.Any(a => (a.StartsWith("-") || a.StartsWith("/")) && string.Equals(a.TrimStart('-', '/'), stSwitch, StringComparison.OrdinalIgnoreCase));
        }
    }
}
