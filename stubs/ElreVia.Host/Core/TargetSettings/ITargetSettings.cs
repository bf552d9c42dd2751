// Stand-in for the IDE's target settings of one device type (PELTELOR.ElreVia.Core.TargetSettings).
namespace PELTELOR.ElreVia.Core.TargetSettings
{
    public interface ITargetSettings
    {
        /// <summary>The raw value at a setting path (levels separated by '\'), or null.</summary>
        string GetValue(string stPath);
        /// <summary>The settings by section (the first path level) and name (the rest).</summary>
        ITargetSectionList Sections { get; }
    }
}
