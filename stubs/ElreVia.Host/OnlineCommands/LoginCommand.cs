// Stand-in for the IDE's Login command (PELTELOR.ElreVia.OnlineCommands): "online login [USER
// PASSWORD]" logs in to the active application with the user and password for the device (or
// those of --credentials, or in the window those of the login dialog).
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.OnlineCommands
{
    [TypeGuid("{1a7c3e52-9b04-4f6d-8e21-c5b3a9d0f714}")]
    public class LoginCommand : OnlineCommandBase
    {
        public override string Name => "Login";
        public override string[] BatchCommand => new[] { "online", "login" };

        public override void ExecuteBatch(string[] arguments)
        {
            CheckArguments(arguments, 0, 2);
            IOnlineApplication app = ActiveApplication(null);
            if (arguments.Length == 2)
                app.OnlineDevice.SetCredentials(arguments[0], arguments[1]);
            else
                SetCredentials(app.OnlineDevice);
            app.Login();
            Report("Logged in; application state: " + app.ApplicationState);
        }
    }
}
