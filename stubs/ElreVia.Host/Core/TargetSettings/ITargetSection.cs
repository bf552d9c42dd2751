// Stand-in for the IDE's sections of target settings (PELTELOR.ElreVia.Core.TargetSettings):
// settings by section and name; declaration only.
namespace PELTELOR.ElreVia.Core.TargetSettings
{
    public interface ITargetSectionList
    {
        /// <summary>The section of that name, or null.</summary>
        ITargetSection this[string stName] { get; }
    }

    public interface ITargetSection
    {
        ITargetSettingList Settings { get; }
        /// <summary>The sections below this one.</summary>
        ITargetSectionList SubSections { get; }
    }

    public interface ITargetSettingList
    {
        /// <summary>The raw value of the setting of that name in the section, or null.</summary>
        string this[string stName] { get; }
        /// <summary>The settings directly in the section.</summary>
        System.Collections.Generic.IEnumerator<ITargetSetting> GetEnumerator();
    }
}
