// Stand-in for the IDE's project structure (PELTELOR.ElreVia.Core.Objects): the plain tree of the
// objects of a project, without folders of views.
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IPSNode
    {
        int ProjectHandle { get; }
        Guid ObjectGuid { get; }
        string Name { get; }
        Type ObjectType { get; }
        IPSNode Parent { get; }
        IPSNode[] GetNodes();
        /// <summary>The name shown in the project tree (bQualified: with the parents' names).</summary>
        string GetName(bool bQualified);
        bool IsFolder { get; }
        IPSNode ParentNode { get; }
    }

    public interface IProjectStructure
    {
        int ProjectHandle { get; }
        IPSNode[] Nodes { get; }
        IPSNode FindNode(Guid objectGuid, bool bRecursive);
        IPSNode[] GetAllNodes();
    }
}
