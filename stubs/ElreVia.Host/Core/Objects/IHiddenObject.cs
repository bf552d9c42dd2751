// Stand-in for the IDE's hidden project object marker (PELTELOR.ElreVia.Core.Objects); declaration only.
namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IHiddenObject { }
}
