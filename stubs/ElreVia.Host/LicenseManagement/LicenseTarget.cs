// Stand-in for the IDE's licence target (PELTELOR.ElreVia.LicenseManagement). Device (007's name) is
// the embedded target that 021's selection wizard creates.
namespace PELTELOR.ElreVia.LicenseManagement
{
    public enum LicenseTarget
    {
        Workstation,
        Embedded,
        Runtime,
        Device = Embedded
    }
}
