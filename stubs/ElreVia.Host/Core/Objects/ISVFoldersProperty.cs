// Stand-in for the IDE's property that keeps an object's folder per structured view (PELTELOR.ElreVia.Core.Objects).
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface ISVFoldersProperty : IObjectProperty
    {
        Guid[] StructuredViews { get; }
        Guid GetParentObject(Guid structuredViewGuid);
        void SetParentObject(Guid structuredViewGuid, Guid parentObjectGuid);
    }
}
