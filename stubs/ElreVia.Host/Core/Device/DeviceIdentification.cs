// Stand-in for the IDE's device identification: type, id and version of a device description.
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Device
{
    [TypeGuid("{25a8fc46-0e6d-4017-85e6-d723d884a148}")]
    [StorageVersion("3.3.0.0")]
    public class DeviceIdentification : GenericObject2, IDeviceIdentification
    {
        [DefaultSerialization("Type")] private int _nType = 4096;
        [DefaultSerialization("Id")] private string _stId = "0000 0001";
        [DefaultSerialization("Version")] private string _stVersion = "1.0.0.0";

        public DeviceIdentification()
        {
        }

        /// <summary>From the raw numbers: the id as "vvvv pppp" in hexadecimal, the version a byte a field.</summary>
        public DeviceIdentification(long lType, long lId, long lVersion)
        {
            _nType = (int)lType;
            _stId = string.Format("{0:X4} {1:X4}", (lId >> 16) & 0xFFFF, lId & 0xFFFF);
            _stVersion = string.Format("{0}.{1}.{2}.{3}", (lVersion >> 24) & 0xFF, (lVersion >> 16) & 0xFF, (lVersion >> 8) & 0xFF, lVersion & 0xFF);
        }

        public int Type { get { return _nType; } set { _nType = value; } }
        public string Id { get { return _stId; } set { _stId = value; } }
        public string Version { get { return _stVersion; } set { _stVersion = value; } }
    }
}
