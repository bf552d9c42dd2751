// Stand-in for the IDE's execution control commands (PELTELOR.ElreVia.OnlineCommands): "online
// start", "online stop", "online singlecycle" and "online reset warm|cold|origin" on the active
// application (logged in first); each reports the state the device gives afterwards.
using System;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.OnlineCommands
{
    public abstract class ExecutionControlCommand : OnlineCommandBase
    {
        protected abstract void Execute(IOnlineApplication app, string[] arguments);

        public override void ExecuteBatch(string[] arguments)
        {
            IOnlineApplication app = LoggedInApplication();
            Execute(app, arguments ?? new string[0]);
            Report("Application state: " + app.ApplicationState);
        }
    }

    [TypeGuid("{3c9e5074-b126-4b8f-a043-e7d5cbf2b936}")]
    public class StartCommand : ExecutionControlCommand
    {
        public override string Name => "Start";
        public override string[] BatchCommand => new[] { "online", "start" };
        protected override void Execute(IOnlineApplication app, string[] arguments) { CheckArguments(arguments, 0, 0); app.Start(); }
    }

    [TypeGuid("{4daf6185-c237-4c90-b154-f8e6dc03ca47}")]
    public class StopCommand : ExecutionControlCommand
    {
        public override string Name => "Stop";
        public override string[] BatchCommand => new[] { "online", "stop" };
        protected override void Execute(IOnlineApplication app, string[] arguments) { CheckArguments(arguments, 0, 0); app.Stop(); }
    }

    [TypeGuid("{5eb07296-d348-4da1-8265-09f7ed14db58}")]
    public class SingleCycleCommand : ExecutionControlCommand
    {
        public override string Name => "Single cycle";
        public override string[] BatchCommand => new[] { "online", "singlecycle" };
        protected override void Execute(IOnlineApplication app, string[] arguments) { CheckArguments(arguments, 0, 0); app.SingleCycle(); }
    }

    [TypeGuid("{6fc183a7-e459-4eb2-9376-1a08fe25ec69}")]
    public class ResetCommand : ExecutionControlCommand
    {
        public override string Name => "Reset";
        public override string[] BatchCommand => new[] { "online", "reset" };

        protected override void Execute(IOnlineApplication app, string[] arguments)
        {
            CheckArguments(arguments, 0, 1);
            string stKind = arguments.Length > 0 ? arguments[0].ToLowerInvariant() : "warm";
            ResetOption option = stKind == "warm" ? ResetOption.ResetWarm : stKind == "cold" ? ResetOption.ResetCold
                : stKind == "origin" ? ResetOption.ResetOriginal : throw new BatchWrongArgumentTypeException(BatchCommand, 0, "warm, cold or origin");
            app.Reset(option);
        }
    }
}
