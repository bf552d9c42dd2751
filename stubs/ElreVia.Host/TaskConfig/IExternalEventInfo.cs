// Stand-in for the IDE's external event of a device (PELTELOR.ElreVia.TaskConfig): an event that
// external event tasks can wait for.
namespace PELTELOR.ElreVia.TaskConfig
{
    public interface IExternalEventInfo
    {
        string Name { get; }
    }

    /// <summary>An external event as the target settings name it.</summary>
    public class ExternalEventInfo : IExternalEventInfo
    {
        public ExternalEventInfo(string stName) { Name = stName; }

        public string Name { get; }
    }
}
