// Stand-in for the IDE's kind of a task (PELTELOR.ElreVia.TaskConfig). Members written two ways in
// the parts are aliases of each other.
namespace PELTELOR.ElreVia.TaskConfig
{
    public enum KindOfTask
    {
        Cyclic,
        Freewheeling,
        EventControlled,
        External,
        Status,
        ParentSyncronoustask,
        Interrupt = EventControlled,
        Event = EventControlled,
        ParentSync = ParentSyncronoustask,
        Application = ParentSyncronoustask
    }
}
