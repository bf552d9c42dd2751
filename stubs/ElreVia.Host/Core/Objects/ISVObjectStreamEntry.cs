// Stand-in for the IDE's entry of a structured-view copy stream (PELTELOR.ElreVia.Core.Objects).
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface ISVObjectStreamEntry
    {
        bool IsRoot { get; }
        IMetaObject MetaObject { get; }
        IObject Object { get; }
        Guid ParentSVNodeGuid { get; }
        string[] Path { get; }
    }

    public interface ISVObjectStreamEntry2 : ISVObjectStreamEntry
    {
        int ChildIndex { get; }
    }
}
