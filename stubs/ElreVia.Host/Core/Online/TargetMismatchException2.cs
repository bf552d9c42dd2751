// Stand-in for the IDE's target mismatch exception with the device's job and project name
// (PELTELOR.ElreVia.Core.Online).
using PELTELOR.ElreVia.Core.Device;

namespace PELTELOR.ElreVia.Core.Online
{
    public class TargetMismatchException2 : TargetMismatchException
    {
        public TargetMismatchException2(string message, IDeviceIdentification expected, IDeviceIdentification actual,
            string stJobName, string stProjectName, MismatchReason reason)
            : base(message, expected, actual, reason)
        {
            JobName = stJobName;
            ProjectName = stProjectName;
        }

        public string JobName { get; }
        public string ProjectName { get; }
    }
}
