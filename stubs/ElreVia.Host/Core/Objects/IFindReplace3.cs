// Stand-in for the IDE's find and replace interface, version 3 (PELTELOR.ElreVia.Core.Objects); declaration only.
namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IFindReplace3 : IFindReplace2 { }
}
