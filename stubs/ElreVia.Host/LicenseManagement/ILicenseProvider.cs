// Stand-in for the IDE's licence provider interface (PELTELOR.ElreVia.LicenseManagement); the parts
// implement it (021 for the workstation, 007 for devices).
using System.Collections.Generic;

namespace PELTELOR.ElreVia.LicenseManagement
{
    public interface ILicenseProvider
    {
        bool AcceptsTarget(ILicenseContext context);
        IEnumerable<ILicenseContainer> GetAllContainer(ILicenseContext context);
        IEnumerable<ILicenseInfo> GetAllLicenses(ILicenseContext context, ILicenseContainer container);
    }
}
