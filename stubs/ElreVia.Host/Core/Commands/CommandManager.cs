// Stand-in for the IDE's command manager: the registered command of a type guid, created by the
// component model, asked for its batch arguments and run with ExecuteBatch.
using System;

namespace PELTELOR.ElreVia.Core.Commands
{
    public class CommandManager : ICommandManager9
    {
        /// <summary>No command is customized here.</summary>
        public ICustomizedCommand GetCustomizedCommand(Guid commandTypeGuid) => null;

        private static IStandardCommand Create(Guid commandTypeGuid)
            => (IStandardCommand)ComponentModel.ComponentModel.Singleton.CreateInstance(ComponentModel.ComponentModel.Singleton.FindType(commandTypeGuid)
                ?? throw new ArgumentException("No command " + commandTypeGuid.ToString("B")));

        public string[] CreateStandardCommandBatchArguments(Guid commandTypeGuid, bool bContextMenu)
        {
            IStandardCommand command = Create(commandTypeGuid);
            return command is IStandardCommand2 command2 ? command2.CreateBatchArguments(bContextMenu) : command.CreateBatchArguments();
        }

        public void ExecuteCommand(Guid commandTypeGuid, string[] arguments) => Create(commandTypeGuid).ExecuteBatch(arguments);
    }
}
