// Stand-in for the IDE's device address helper (PELTELOR.ElreVia.Online).
using PELTELOR.ElreVia.Core.DeviceIdentification;

namespace PELTELOR.ElreVia.Online
{
    public static class DeviceAddressHandler
    {
        /// <summary>A device can be connected only at a known address.</summary>
        public static bool CheckIfValidAddressForConnection(IAddress address) => address != null;
    }
}
