// Stand-in for the IDE's display mode of monitored integer values.
namespace PELTELOR.ElreVia.Core.Online
{
    public enum DisplayMode
    {
        Decimal,
        Hexadecimal,
        Binary
    }
}
