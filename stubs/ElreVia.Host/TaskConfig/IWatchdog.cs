// Stand-in for the IDE's watchdog settings of a task (PELTELOR.ElreVia.TaskConfig).
namespace PELTELOR.ElreVia.TaskConfig
{
    public interface IWatchdog
    {
        bool Enabled { get; set; }
        string Time { get; set; }
        string TimeUnit { get; set; }
        string Sensitivity { get; set; }
    }
}
