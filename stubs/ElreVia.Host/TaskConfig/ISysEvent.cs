// Stand-in for the IDE's system event of a task configuration (PELTELOR.ElreVia.TaskConfig): a
// runtime event with the function called when it fires.
namespace PELTELOR.ElreVia.TaskConfig
{
    public interface ISysEvent
    {
        bool Active { get; set; }
        short Position { get; set; }
        string Eventname { get; set; }
        string Description { get; set; }
        string ComponentId { get; set; }
        string EventId { get; set; }
        string ParameterId { get; set; }
        string ParameterVersion { get; set; }
        string ParameterStruct { get; set; }
        string Library { get; set; }
        string FunctionToCallName { get; set; }
        bool IsEqualEvent(ISysEvent other);
        string GetEventHandleVariable();
        string GetEventInterfaceVariable();
        string GetEventResultVariable();
        string GetCallCounterVariable();
        /// <summary>A copy of the event.</summary>
        object Clone();
    }
}
