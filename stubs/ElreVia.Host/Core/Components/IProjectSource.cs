// Stand-in for the IDE's source of a project in memory (its root objects).
using System;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Core.Components
{
    public interface IProjectSource
    {
        IProjectSourceNode[] RootObjects { get; }
    }

    public interface IProjectSourceNode
    {
        Type ObjectType { get; }
        IObject GetObject();
        IProjectSourceNode[] Children { get; }
    }
}
