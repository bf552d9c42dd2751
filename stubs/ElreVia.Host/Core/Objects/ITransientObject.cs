// Stand-in for the IDE's transient (not saved) object marker (PELTELOR.ElreVia.Core.Objects); declaration only.
namespace PELTELOR.ElreVia.Core.Objects
{
    public interface ITransientObject { }
}
