// Stand-in for the IDE's target settings manager (PELTELOR.ElreVia.Core.TargetSettings): the target
// settings of the installed devices.
using PELTELOR.ElreVia.Core.Device;

namespace PELTELOR.ElreVia.Core.TargetSettings
{
    public interface ITargetSettingsManager
    {
        ITargetSettingsRepository Settings { get; }
    }

    public interface ITargetSettingsRepository
    {
        /// <summary>The settings of the device with that identification, or null.</summary>
        ITargetSettings GetTargetSettingsById(IDeviceIdentification id);
    }
}
