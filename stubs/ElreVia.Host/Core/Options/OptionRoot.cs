// Stand-in for the IDE's option roots (PELTELOR.ElreVia.Core.Options).
namespace PELTELOR.ElreVia.Core.Options
{
    public enum OptionRoot
    {
        User,
        Tools
    }
}
