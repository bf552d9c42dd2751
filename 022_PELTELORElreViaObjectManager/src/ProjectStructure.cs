using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ObjectManager
{
	/// <summary>
	/// The plain tree of the objects of a project.
	/// </summary>
	internal class ProjectStructure : IProjectStructure6
	{
		private readonly ObjectManager _objectMgr;

		public ProjectStructure(ObjectManager objectMgr, int nProjectHandle)
		{
			_objectMgr = objectMgr;
			ProjectHandle = nProjectHandle;
		}

		public int ProjectHandle { get; }

		public IPSNode[] Nodes
			=> _objectMgr.GetChildGuids(ProjectHandle, Guid.Empty).Select(g => (IPSNode)new PSNode(_objectMgr, _objectMgr.GetMetaObjectStub(ProjectHandle, g))).ToArray();

		/// <summary>
		/// The node of the object, or null when the project has no such object.
		/// </summary>
		public IPSNode FindNode(Guid objectGuid, bool bRecursive)
			=> _objectMgr.ExistsObject(ProjectHandle, objectGuid) ? new PSNode(_objectMgr, _objectMgr.GetMetaObjectStub(ProjectHandle, objectGuid)) : null;

		public IPSObjectStream CreateObjectStream() => new PSObjectStream(ProjectHandle);

		/// <summary>
		/// Pastes at the top of the project.
		/// </summary>
		public void PasteFromStream(IPSObjectStream objectStream, EventHandler<PSPasteEventArgs> pasteHandler,
			EventHandler<PSPasteConflictEventArgs> conflictHandler, EventHandler<PSPasteSkipEventArgs> skipHandler)
			=> ((PSObjectStream)objectStream).Paste(null, pasteHandler, conflictHandler, skipHandler);

		public IPSNode[] GetAllNodes()
		{
			var result = new List<IPSNode>();
			var stack = new Stack<IPSNode>(Enumerable.Reverse(Nodes));
			while (stack.Count > 0)
			{
				IPSNode node = stack.Pop();
				result.Add(node);
				foreach (IPSNode child in Enumerable.Reverse(node.GetNodes()))
					stack.Push(child);
			}
			return result.ToArray();
		}
	}
}
