// Stand-in for the IDE's obsolete target task info class (PELTELOR.ElreVia.TaskConfig).
namespace PELTELOR.ElreVia.TaskConfig
{
    public class TargetTaskInfo
    {
    }
}
