// Stand-in for the IDE's namespace PELTELOR.ElreVia.TargetSettings: 024 imports it and uses none of
// its types, so this marker only makes the namespace exist.
namespace PELTELOR.ElreVia.TargetSettings
{
    internal static class TargetSettingsNamespace { }
}
