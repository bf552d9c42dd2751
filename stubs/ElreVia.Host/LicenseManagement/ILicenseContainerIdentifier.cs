// Stand-in for the IDE's container identifier (PELTELOR.ElreVia.LicenseManagement), implemented by
// 007's DongleItem.
namespace PELTELOR.ElreVia.LicenseManagement
{
    public interface ILicenseContainerIdentifier
    {
        long Handle { get; }
        string SerialNumber { get; }
    }
}
