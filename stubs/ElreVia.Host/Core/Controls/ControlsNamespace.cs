// Stand-in for the IDE's namespace PELTELOR.ElreVia.Core.Controls: 003 imports it and uses none of its
// types, so this marker only makes the namespace exist.
namespace PELTELOR.ElreVia.Core.Controls
{
    internal static class ControlsNamespace { }
}
