// Stand-in for the IDE's monitoring helper of interface variables; declaration only.
namespace PELTELOR.ElreVia.Core.Online
{
    public interface IInterfaceMonitoringHelper
    {
    }
}
