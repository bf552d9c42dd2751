// Stand-in for the IDE's hit count condition of a breakpoint (PELTELOR.ElreVia.Core.Online).
namespace PELTELOR.ElreVia.Core.Online
{
    public enum HitCountCondition : ushort
    {
        Always = 0,
        Equal = 1,
        GreaterOrEqual = 2,
        Multiple = 3
    }
}
