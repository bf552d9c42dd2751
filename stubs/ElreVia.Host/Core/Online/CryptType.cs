// Stand-in for the IDE's kinds of password encryption at device login (PELTELOR.ElreVia.Core.Online).
namespace PELTELOR.ElreVia.Core.Online
{
    public enum CryptType : uint
    {
        None = 0,
        XOR = 1,
        ASYMMETRIC = 2
    }
}
