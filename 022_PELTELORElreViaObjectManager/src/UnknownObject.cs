using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ObjectManager
{
	/// <summary>
	/// Stands for an object whose type could not be loaded; it keeps its place in the project.
	/// </summary>
	[TypeGuid("{5A2C4E68-9B1D-4F3A-8C7E-6D5B4A3F2E11}")]
	public class UnknownObject : GenericObject2, IUnknownObject
	{
		public IMetaObject MetaObject { get; set; }
		public Guid Namespace => Guid.Empty;
		public IEmbeddedObject[] EmbeddedObjects => null;
		public IUniqueIdGenerator UniqueIdGenerator => null;
		public bool CheckName(string stName) => true;
		public bool CanRename => false;
		public string GetPositionText(long nPosition) => string.Empty;
		public bool AcceptsParentObject(IObject parentObject) => true;
		public bool AcceptsChildObject(Type childObjectType) => true;
		public int CheckRelationships(IObject parentObject, IObject[] childObjects) => 0;
		public string GetContentString(ref long nPosition, ref int nLength, bool bWord) => string.Empty;
	}
}
