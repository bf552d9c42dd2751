// Stand-in for the IDE's engine (continued): the command-line manager.
namespace PELTELOR.ElreVia.Core
{
    public partial class Engine
    {
        public ICommandLineManager CommandLineManager { get; } = new CommandLineManager();
    }
}
