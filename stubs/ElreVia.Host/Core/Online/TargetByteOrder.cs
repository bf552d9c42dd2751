// Stand-in for the IDE's byte order of a target (PELTELOR.ElreVia.Core.Online).
namespace PELTELOR.ElreVia.Core.Online
{
    public enum TargetByteOrder
    {
        LittleEndian,
        BigEndian
    }
}
