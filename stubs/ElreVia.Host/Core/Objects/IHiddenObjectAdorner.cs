// Stand-in for the IDE's adorner that hides objects from the project tree.
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IHiddenObjectAdorner
    {
        bool ShouldBeHidden(int nProjectHandle, Guid objectGuid);
        bool ShouldBeHidden(IMetaObjectStub metaObjectStub);
    }
}
