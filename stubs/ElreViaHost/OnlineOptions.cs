// Stand-in host program: options of the stand-in PLC devices (ELREVIA.Online.Services.StandInDevice).
//   --device-user NAME PASSWORD  the devices created from now on have user management with this user;
//   --device-state FOLDER        the devices keep their applications in this folder between runs;
//   --credentials USER PASSWORD  the online commands log in to the device with these.
using ELREVIA.Online.Services;
using PELTELOR.ElreVia.OnlineCommands;

namespace PELTELOR.ElreVia.HostProgram
{
    public class DeviceUserOption : HostOption
    {
        public override string Name => "--device-user";
        public override string Help => "--device-user NAME PASSWORD";
        public override int ArgumentCount => 2;
        public override int Order => 200;

        public override int Run(string[] arguments)
        {
            StandInDevice.DefaultUsers[arguments[0]] = arguments[1];
            return 0;
        }
    }

    public class CredentialsOption : HostOption
    {
        public override string Name => "--credentials";
        public override string Help => "--credentials USER PASSWORD";
        public override int ArgumentCount => 2;
        public override int Order => 200;

        public override int Run(string[] arguments)
        {
            OnlineCommandBase.UserName = arguments[0];
            OnlineCommandBase.Password = arguments[1];
            return 0;
        }
    }

    public class DeviceStateOption : HostOption
    {
        public override string Name => "--device-state";
        public override string Help => "--device-state FOLDER";
        public override int ArgumentCount => 1;
        public override int Order => 200;

        public override int Run(string[] arguments)
        {
            StandInDevice.StateFolder = arguments[0];
            return 0;
        }
    }
}
