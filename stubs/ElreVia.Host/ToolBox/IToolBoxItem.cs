// Stand-in for the IDE's toolbox item (PELTELOR.ElreVia.ToolBox); declaration only.
namespace PELTELOR.ElreVia.ToolBox
{
    public interface IToolBoxItem { }
}
