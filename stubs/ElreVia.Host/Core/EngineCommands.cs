// Stand-in for the IDE's engine (continued): the command manager.
namespace PELTELOR.ElreVia.Core
{
    public partial class Engine
    {
        public Commands.ICommandManager CommandManager { get; } = new Commands.CommandManager();
    }
}
