// Stand-in for the IDE's version compatibility manager (no members used); none is registered here.
namespace PELTELOR.ElreVia.VersionCompatibilityManager
{
    public interface IVersionCompatibilityManager4
    {
    }
}
