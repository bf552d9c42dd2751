// Stand-in for the IDE's description of a device found in the network (PELTELOR.ElreVia.Core.Online).
namespace PELTELOR.ElreVia.Core.Online
{
    public class TargetDescription : ITargetDescription4
    {
        public TargetDescription(IDeviceAddress address, string stSerialNumber)
        {
            Address = address;
            SerialNumber = stSerialNumber;
        }

        public IDeviceAddress Address { get; }

        public string SerialNumber { get; }
    }
}
