// Stand-in for the IDE's project compare accept state of a difference (PELTELOR.ElreVia.ProjectCompare); declaration only.
namespace PELTELOR.ElreVia.ProjectCompare
{
    public enum AcceptState { }
}
