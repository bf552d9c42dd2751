// Stand-in for the IDE's registry of known target settings (PELTELOR.ElreVia.Core.TargetSettings).
namespace PELTELOR.ElreVia.Core.TargetSettings
{
    public interface ITargetSettingsProvider
    {
        IRegisteredTargetSetting GetSetting(string stPath);
    }

    /// <summary>A class that declares target settings it reads (found by the component model).</summary>
    public interface ITargetSettingsUser
    {
    }
}
