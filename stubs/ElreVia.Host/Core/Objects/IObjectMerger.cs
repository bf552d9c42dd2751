// Stand-in for the IDE's object merger (PELTELOR.ElreVia.Core.Objects): merges a pasted object into
// an existing one of the same kind.
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IObjectMerger
    {
        void Merge(IObject sourceObject, int nTargetProjectHandle, Guid targetObjectGuid);
    }
}
