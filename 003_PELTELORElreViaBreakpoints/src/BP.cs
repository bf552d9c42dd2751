using System;
using System.Drawing;
using System.Linq;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.Breakpoints
{
    /// <summary>
    /// A breakpoint as the breakpoint manager keeps it. A data breakpoint names its variable in Data
    /// and has no statement position.
    /// </summary>
    public class BP : IBP8
    {
        public BP(Guid applicationGuid, int nProjectHandle, Guid objectGuid, long nPosition, int nLength)
        {
            ApplicationGuid = applicationGuid;
            ProjectHandle = nProjectHandle;
            ObjectGuid = objectGuid;
            Position = nPosition;
            Length = nLength;
        }

        public Guid ApplicationGuid { get; }
        public int ProjectHandle { get; }
        public Guid ObjectGuid { get; }
        public long Position { get; }
        public int Length { get; set; }
        public Guid CompiledPOUGuid { get; set; }
        public bool IsEnabled { get; internal set; }
        /// <summary>True while the breakpoint may not be changed (e.g. set by another tool).</summary>
        public bool Locked { get; set; }
        public string[] InstancePaths { get; set; } = new string[0];
        public string[] Tasks { get; set; }
        public string Condition { get; set; }
        public HitCountCondition HitCountCondition { get; set; }
        public int HitCount { get; set; }
        public int CurrentHitCount { get; set; }
        public string Data { get; set; }
        /// <summary>Size in bytes of the variable of a data breakpoint.</summary>
        public int DataSize { get; set; }
        public bool Visible { get; set; } = true;
        public Image BPImage => null;
        public bool Watchpoint { get; set; }
        public DateTime LastExecuted { get; set; } = DateTime.MinValue;

        public bool IsDataBreakpoint() => !string.IsNullOrEmpty(Data);

        /// <summary>Enabled for the instance: for every instance when no instance path is set.</summary>
        public bool IsEnabledForInstance(string stInstancePath)
        {
            return IsEnabled && (InstancePaths.Length == 0
                || InstancePaths.Any(p => string.Equals(p, stInstancePath, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>A copy with other instance paths (the state of being set is not copied).</summary>
        internal BP CloneFor(string[] instancePaths)
        {
            BP copy = (BP)MemberwiseClone();
            copy.InstancePaths = instancePaths;
            copy.IsEnabled = false;
            return copy;
        }
    }
}
