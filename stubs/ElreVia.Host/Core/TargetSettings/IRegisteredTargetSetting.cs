// Stand-in for the IDE's known target setting (PELTELOR.ElreVia.Core.TargetSettings): typed access to
// one setting path in the settings of a device. A setting inside a list (e.g. the fields of the task
// groups) has one value per list entry.
namespace PELTELOR.ElreVia.Core.TargetSettings
{
    public interface IRegisteredTargetSetting
    {
        string Path { get; }
        bool GetBoolValue(ITargetSettings targetSettings);
        int GetIntValue(ITargetSettings targetSettings);
        string GetStringValue(ITargetSettings targetSettings);
        /// <summary>The number of list entries that set this field.</summary>
        int GetCount(ITargetSettings targetSettings);
        string GetStringValue(ITargetSettings targetSettings, int nIndex);
        int GetIntValue(ITargetSettings targetSettings, int nIndex);
    }
}
