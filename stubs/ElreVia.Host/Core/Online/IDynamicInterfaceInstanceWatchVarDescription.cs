// Stand-in for the IDE's watch description of the instance behind an interface; declaration only.
namespace PELTELOR.ElreVia.Core.Online
{
    public interface IDynamicInterfaceInstanceWatchVarDescription
    {
    }
}
