// Stand-in for the IDE's command-line manager (PELTELOR.ElreVia.Core): the values of the options
// the IDE was started with; here a table that the host program or a test fills (empty by default).
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core
{
    public interface ICommandLineManager
    {
        string GetOption(string stName);
    }

    public class CommandLineManager : ICommandLineManager
    {
        public IDictionary<string, string> Options { get; } = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

        public string GetOption(string stName) => Options.TryGetValue(stName, out string value) ? value : null;
    }
}
