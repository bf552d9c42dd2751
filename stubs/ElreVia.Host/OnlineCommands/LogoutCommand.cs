// Stand-in for the IDE's Logout command (PELTELOR.ElreVia.OnlineCommands): "online logout".
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.OnlineCommands
{
    [TypeGuid("{2b8d4f63-a015-4a7e-9f32-d6c4bae1a825}")]
    public class LogoutCommand : OnlineCommandBase
    {
        public override string Name => "Logout";
        public override string[] BatchCommand => new[] { "online", "logout" };

        public override void ExecuteBatch(string[] arguments)
        {
            CheckArguments(arguments, 0, 0);
            ActiveApplication(null).Logout();
            Report("Logged out.");
        }
    }
}
