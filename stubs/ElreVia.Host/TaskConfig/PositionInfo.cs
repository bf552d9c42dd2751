// Stand-in for the IDE's positions of task properties in messages (PELTELOR.ElreVia.TaskConfig): the
// value goes into the {p n} pragma of generated code, so a message points at that property.
namespace PELTELOR.ElreVia.TaskConfig
{
    public enum PositionInfo : short
    {
        None = 0,
        BeginIdentifierText = 1,
        BeginPriorityText = 2,
        BeginIntervalText = 3,
        BeginEventText = 4,
        BeginWatchdogTimeText = 5,
        BeginWatchdogSensitivityText = 6,
        BeginExternalEvent = 7,
        DummyCode = 8,
        Version = 9,
        Name = 10,
        Priority = 11,
        KindOf = 12,
        Event = 13,
        ExternalEvent = 14,
        Interval = 15,
        WatchdogTime = 16,
        WatchdogSensitivity = 17,
        BeginCore = 18,
        BeginTaskGroup = 19,
        TaskGroup = 20,
        POS_TASKCFG_EVENT = 21,
        POS_TASKCFG_TASK = 22
    }
}
