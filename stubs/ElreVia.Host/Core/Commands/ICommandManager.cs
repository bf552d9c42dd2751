// Stand-in for the IDE's command manager interfaces (PELTELOR.ElreVia.Core.Commands): runs the
// registered commands by their type guid.
using System;

namespace PELTELOR.ElreVia.Core.Commands
{
    public interface ICommandManager
    {
    }

    /// <summary>A command a vendor customized: it may be switched off.</summary>
    public interface ICustomizedCommand
    {
        bool GetEnabled(object command);
    }

    public interface ICommandManager3 : ICommandManager
    {
        /// <summary>The batch arguments of the command as the user gives them; null when cancelled.</summary>
        string[] CreateStandardCommandBatchArguments(Guid commandTypeGuid, bool bContextMenu);
        void ExecuteCommand(Guid commandTypeGuid, string[] arguments);
    }

    public interface ICommandManager9 : ICommandManager3
    {
        /// <summary>The customization of the command with that type guid, or null.</summary>
        ICustomizedCommand GetCustomizedCommand(Guid commandTypeGuid);
    }
}
