using PELTELOR.ElreVia.Core.TargetSettings;

namespace PELTELOR.ElreVia.Breakpoints
{
    /// <summary>
    /// Typed accessors for the device settings the breakpoints read. Every call looks the setting
    /// up again by its path.
    /// </summary>
    internal static class LocalTargetSettings
    {
        internal static IRegisteredTargetSetting RuntimeVersion
            => APEnvironment.TargetSettingsProvider.GetSetting("runtime_identification\\version");

        /// <summary>The largest variable (bytes) a data breakpoint can watch.</summary>
        internal static IRegisteredTargetSetting DataBreakpointSize
            => APEnvironment.TargetSettingsProvider.GetSetting("runtime_features\\data_breakpoint_size");

        /// <summary>How many data breakpoints the device takes.</summary>
        internal static IRegisteredTargetSetting DataBreakpointNumber
            => APEnvironment.TargetSettingsProvider.GetSetting("runtime_features\\data_breakpoint_number");
    }
}
