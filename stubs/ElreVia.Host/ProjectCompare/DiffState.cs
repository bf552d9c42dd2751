// Stand-in for the IDE's project compare diff state (PELTELOR.ElreVia.ProjectCompare); declaration only.
namespace PELTELOR.ElreVia.ProjectCompare
{
    public enum DiffState { }
}
