// Stand-in for the IDE's folder object interface (PELTELOR.ElreVia.Core.Objects): a folder of a
// structured view.
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IFolderObject : IObject
    {
        Guid StructuredViewGuid { get; set; }
    }
}
