// Stand-in for the IDE's kinds of application reset (PELTELOR.ElreVia.Core.Online).
namespace PELTELOR.ElreVia.Core.Online
{
    public enum ResetOption : short
    {
        ResetWarm = 0,
        ResetCold = 1,
        ResetOriginal = 2
    }
}
