// Stand-in for the IDE's parent information of an added object (PELTELOR.ElreVia.Core.Objects):
// the real parent object and, per structured view, the folder it goes into.
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IParentInfo
    {
        Guid ObjectGuid { get; }
        Guid GetFolderObjectGuid(Guid structuredViewGuid);
    }
}
