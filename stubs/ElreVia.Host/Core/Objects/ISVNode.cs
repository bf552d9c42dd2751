// Stand-in for the IDE's node of a structured view (PELTELOR.ElreVia.Core.Objects).
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface ISVNode
    {
        int ProjectHandle { get; }
        Guid ObjectGuid { get; }
        string Name { get; }
        Type ObjectType { get; }
        ISVNode Parent { get; }
        int Index { get; }
        bool IsFolder { get; }
        ISVNode[] Children { get; }
        int ChildCount { get; }
        IStructuredView StructuredView { get; }
        IMetaObjectStub GetMetaObjectStub();
        IMetaObject GetObjectToRead();
        IMetaObject GetObjectToModify();
    }
}
