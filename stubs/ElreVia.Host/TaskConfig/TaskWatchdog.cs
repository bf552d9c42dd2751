// Stand-in for the IDE's watchdog settings of a task.
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.TaskConfig
{
    [TypeGuid("{c624c3b1-e0b3-4027-95ff-32fa18533a48}")]
    [StorageVersion("3.3.0.0")]
    public class TaskWatchdog : GenericObject2, IWatchdog
    {
        [DefaultSerialization("Enabled")] private bool _bEnabled;
        [DefaultSerialization("Time")] private string _stTime = string.Empty;
        [DefaultSerialization("TimeUnit")] private string _stTimeUnit = "ms";
        [DefaultSerialization("Sensitivity")] private string _stSensitivity = string.Empty;

        public bool Enabled { get { return _bEnabled; } set { _bEnabled = value; } }
        public string Time { get { return _stTime; } set { _stTime = value; } }
        public string TimeUnit { get { return _stTimeUnit; } set { _stTimeUnit = value; } }
        public string Sensitivity { get { return _stSensitivity; } set { _stSensitivity = value; } }
    }
}
