// Stand-in for the IDE's namespace PELTELOR.ElreVia.Controls.ControlExtension: 021 imports it and
// uses none of its types, so this marker only makes the namespace exist.
namespace PELTELOR.ElreVia.Controls.ControlExtension
{
    internal static class ControlExtensionNamespace { }
}
