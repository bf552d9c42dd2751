// Stand-in for the IDE's licence context (PELTELOR.ElreVia.LicenseManagement): which target and
// container kind the licence manager works on.
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.LicenseManagement
{
    public interface ILicenseContext
    {
        LicenseContainer Container { get; }
        IOnlineDevice OnlineDevice { get; }
        LicenseTarget Target { get; }
    }
}
