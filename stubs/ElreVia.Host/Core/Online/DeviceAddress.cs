// Stand-in for the IDE's communication address (PELTELOR.ElreVia.Core.Online): the address text of a
// device (its stand-in device answers there); equal when the texts are.
namespace PELTELOR.ElreVia.Core.Online
{
    public class DeviceAddress : IDeviceAddress
    {
        private readonly string _stAddress;

        public DeviceAddress(string stAddress)
        {
            _stAddress = stAddress ?? string.Empty;
        }

        public override bool Equals(object obj) => obj is DeviceAddress other && other._stAddress == _stAddress;

        public override int GetHashCode() => _stAddress.GetHashCode();

        public override string ToString() => _stAddress;
    }
}
