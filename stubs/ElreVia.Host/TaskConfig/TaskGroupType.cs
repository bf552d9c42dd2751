// Stand-in for the IDE's symbolic cores of a task group (PELTELOR.ElreVia.TaskConfig): the values
// below 0 that a group's Core may hold instead of a core number.
namespace PELTELOR.ElreVia.TaskConfig
{
    public enum TaskGroupType
    {
        AnyCore = -1,
        UseTaskCore = -2,
        UseParentCore = -3
    }
}
