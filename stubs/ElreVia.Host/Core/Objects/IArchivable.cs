// Stand-in for the IDE's archivable (serializable) object marker (PELTELOR.ElreVia.Core.Objects); declaration only.
namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IArchivable { }
}
