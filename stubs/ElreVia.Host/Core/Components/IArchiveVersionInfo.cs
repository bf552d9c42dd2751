// Stand-in for the IDE's version information of an archive (PELTELOR.ElreVia.Core.Components): the
// version an object is (or was) stored for.
using System;

namespace PELTELOR.ElreVia.Core.Components
{
    public interface IArchiveVersionInfo
    {
        Version GetTargetVersion(object obj);
    }
}
