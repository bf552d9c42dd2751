// Stand-in for the IDE's archive reporter interfaces (PELTELOR.ElreVia.Core.Components): what an
// archive reader or writer tells about problems; the object manager implements them.
namespace PELTELOR.ElreVia.Core.Components
{
    public interface IArchiveReporter
    {
    }

    public interface IArchiveReporter2 : IArchiveReporter
    {
    }
}
