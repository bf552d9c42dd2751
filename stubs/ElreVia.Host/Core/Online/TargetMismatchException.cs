// Stand-in for the IDE's exception for a device that is not the one the project describes
// (PELTELOR.ElreVia.Core.Online).
using System;
using PELTELOR.ElreVia.Core.Device;

namespace PELTELOR.ElreVia.Core.Online
{
    public class TargetMismatchException : OnlineManagerException
    {
        [Flags]
        public enum MismatchReason
        {
            None = 0,
            DeviceType = 1,
            DeviceIdentification = 2,
            DeviceVersion = 4
        }

        public TargetMismatchException(string message, IDeviceIdentification expected, IDeviceIdentification actual, MismatchReason reason)
            : base(message)
        {
            ExpectedDevice = expected;
            ActualDevice = actual;
            Reason = reason;
        }

        public IDeviceIdentification ExpectedDevice { get; }
        public IDeviceIdentification ActualDevice { get; }
        public MismatchReason Reason { get; }
    }
}
