// Stand-in for the IDE's target settings (PELTELOR.ElreVia.Core.TargetSettings): one setting of a section.
namespace PELTELOR.ElreVia.Core.TargetSettings
{
    public interface ITargetSetting
    {
        string Name { get; }
        string Value { get; }
    }
}
