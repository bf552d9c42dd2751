using System;
using System.Linq;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ObjectManager
{
	/// <summary>
	/// A node of a structured view: one object at its place in the tree.
	/// </summary>
	internal class SVNode : ISVNode
	{
		private readonly StructuredView _view;

		public SVNode(StructuredView view, IMetaObjectStub stub)
		{
			_view = view;
			ObjectGuid = stub.ObjectGuid;
			Name = stub.Name;
			ObjectType = stub.ObjectType;
			Index = stub.Index;
			ParentObjectGuid = stub.ParentObjectGuid;
		}

		public int ProjectHandle => _view.ProjectHandle;
		public Guid ObjectGuid { get; }
		public string Name { get; }
		public Type ObjectType { get; }
		public int Index { get; }
		internal Guid ParentObjectGuid { get; }

		public ISVNode Parent => ParentObjectGuid == Guid.Empty ? null : _view.GetNode(ParentObjectGuid);

		/// <summary>
		/// The depth in the tree; 0 for a top node.
		/// </summary>
		public int Level
		{
			get
			{
				int nLevel = 0;
				for (ISVNode node = Parent; node != null; node = node.Parent)
					nLevel++;
				return nLevel;
			}
		}

		public bool IsFolder => ObjectType != null && typeof(IFolderObject).IsAssignableFrom(ObjectType);

		public ISVNode[] Children => _view.GetChildren(ObjectGuid);

		public int ChildCount => Children.Length;

		public IStructuredView StructuredView => _view;

		public IMetaObjectStub GetMetaObjectStub() => _view.ObjectMgr.GetMetaObjectStub(ProjectHandle, ObjectGuid);

		public IMetaObject GetObjectToRead() => _view.ObjectMgr.GetObjectToRead(ProjectHandle, ObjectGuid);

		public IMetaObject GetObjectToModify() => _view.ObjectMgr.GetObjectToModify(ProjectHandle, ObjectGuid);

		/// <summary>
		/// Whether the node still shows the object as the stub describes it.
		/// </summary>
		internal bool Shows(IMetaObjectStub stub)
			=> stub.Name == Name && stub.Index == Index && stub.ParentObjectGuid == ParentObjectGuid && stub.ObjectType == ObjectType;

		public override bool Equals(object obj) => obj is SVNode other && other.ObjectGuid == ObjectGuid && other.ProjectHandle == ProjectHandle;

		public override int GetHashCode() => ObjectGuid.GetHashCode();

		public override string ToString() => Name;
	}
}
