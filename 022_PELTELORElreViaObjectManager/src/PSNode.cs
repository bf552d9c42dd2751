/*
 * Builds nodes of the project tree from object stubs; each node copies the stub's project handle,
 * guid, name, type and parent guid when it is made. Parent and child nodes are not kept: each
 * access to Parent, GetName or GetNodes asks the object manager again and builds new PSNode
 * objects.
 */
using System;
using System.Linq;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ObjectManager
{
	/// <summary>
	/// A node of the project structure: an object and its sub objects.
	/// </summary>
	internal class PSNode : IPSNode2
	{
		private readonly ObjectManager _objectMgr;

		public PSNode(ObjectManager objectMgr, IMetaObjectStub stub)
		{
			_objectMgr = objectMgr;
			ProjectHandle = stub.ProjectHandle;
			ObjectGuid = stub.ObjectGuid;
			Name = stub.Name;
			ObjectType = stub.ObjectType;
			ParentObjectGuid = stub.ParentObjectGuid;
		}

		public int ProjectHandle { get; }
		public Guid ObjectGuid { get; }
		public string Name { get; }
		public Type ObjectType { get; }
		private Guid ParentObjectGuid { get; }

		/// <summary>
		/// A parent guid of Guid.Empty marks a top object, so Parent is null there and the name
		/// walk in GetName ends.
		/// </summary>
		public IPSNode Parent => ParentObjectGuid == Guid.Empty ? null : new PSNode(_objectMgr, _objectMgr.GetMetaObjectStub(ProjectHandle, ParentObjectGuid));

		public IPSNode ParentNode => Parent;

		public bool IsFolder => ObjectType != null && typeof(IFolderObject).IsAssignableFrom(ObjectType);

		/// <summary>
		/// Walks up through new parent nodes; for example, object "B" under top object "A" gives
		/// "A.B" when qualified and "B" when not.
		/// </summary>
		public string GetName(bool bQualified) => bQualified && Parent != null ? Parent.GetName(true) + "." + Name : Name;

		/// <summary>
		/// The stream must be a PSObjectStream, such as one from CreateObjectStream, or the cast
		/// throws.
		/// </summary>
		public void PasteFromStream(IPSObjectStream objectStream, EventHandler<PSPasteEventArgs> pasteHandler,
			EventHandler<PSPasteConflictEventArgs> conflictHandler, EventHandler<PSPasteSkipEventArgs> skipHandler)
			=> ((PSObjectStream)objectStream).Paste(this, pasteHandler, conflictHandler, skipHandler);

		/// <summary>
		/// Child guids come from a fresh stub, so children added after this node was built are
		/// included.
		/// </summary>
		public IPSNode[] GetNodes()
			=> _objectMgr.GetMetaObjectStub(ProjectHandle, ObjectGuid).SubObjectGuids
				.Select(g => (IPSNode)new PSNode(_objectMgr, _objectMgr.GetMetaObjectStub(ProjectHandle, g))).ToArray();
	}
}
