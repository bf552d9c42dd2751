// Stand-in for the IDE's obsolete system event list (PELTELOR.ElreVia.TaskConfig), read only from old
// archives.
namespace PELTELOR.ElreVia.TaskConfig
{
    public interface ISystemEvent
    {
    }

    public interface ISystemEventList
    {
    }
}
