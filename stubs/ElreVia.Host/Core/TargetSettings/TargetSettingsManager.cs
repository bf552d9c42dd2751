// Stand-in for the IDE's target settings manager: every device identification gets the settings of
// the stand-in device.
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Device;

namespace PELTELOR.ElreVia.Core.TargetSettings
{
    [TypeGuid("{5e0c7a52-8f3d-4b6e-a1c9-2d7f4e8b9a31}")]
    public class TargetSettingsManager : ITargetSettingsManager, ITargetSettingsRepository
    {
        public ITargetSettingsRepository Settings => this;

        public ITargetSettings GetTargetSettingsById(IDeviceIdentification id)
        {
            return id == null ? null : StandInTargetSettings.Load();
        }
    }
}
