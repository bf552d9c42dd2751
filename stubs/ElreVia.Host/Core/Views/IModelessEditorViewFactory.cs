// Stand-in for the IDE's factory of editor views that open without blocking (PELTELOR.ElreVia.Core.Views);
// declaration only.
namespace PELTELOR.ElreVia.Core.Views
{
    public interface IModelessEditorViewFactory
    {
    }
}
