using System;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.ObjectManager
{
	/// <summary>
	/// An object of a project with its name, place in the tree and properties. The stored fields
	/// go to the .meta entry of the project file; the object itself goes to the .object entry.
	/// </summary>
	[TypeGuid("{8E1F3A52-6C0D-4B7E-9A21-3D5C7E9F1B02}")]
	[StorageVersion("3.3.0.0")]
	public class MetaObject : GenericObject2, IMetaObject, IMetaObjectStub, IMetaObject2
	{
		[DefaultSerialization("ObjectGuid")]
		[StorageVersion("3.3.0.0")]
		private Guid _objectGuid;

		[DefaultSerialization("Name")]
		[StorageVersion("3.3.0.0")]
		private string _stName = string.Empty;

		[DefaultSerialization("ParentObjectGuid")]
		[StorageVersion("3.3.0.0")]
		private Guid _parentObjectGuid;

		[DefaultSerialization("SubObjectGuids")]
		[StorageVersion("3.3.0.0")]
		private LList<Guid> _subObjectGuids = new LList<Guid>();

		[DefaultSerialization("Index")]
		[StorageVersion("3.3.0.0")]
		private int _nIndex;

		[DefaultSerialization("Namespace")]
		[StorageVersion("3.3.0.0")]
		private Guid _namespace;

		[DefaultSerialization("ObjectType")]
		[StorageVersion("3.3.0.0")]
		private Type _objectType;

		[DefaultSerialization("Properties")]
		[StorageVersion("3.3.0.0")]
		private LList<IObjectProperty> _properties = new LList<IObjectProperty>();

		private int _nProjectHandle;
		private IObject _obj;
		private bool _bIsToModify;

		internal MetaObject() : this(-1)
		{
		}

		public MetaObject(int nProjectHandle)
		{
			_nProjectHandle = nProjectHandle;
		}

		internal MetaObject(int nProjectHandle, Guid objectGuid, string stName, Guid parentObjectGuid, IObject obj)
			: this(nProjectHandle)
		{
			_objectGuid = objectGuid;
			_stName = stName ?? string.Empty;
			_parentObjectGuid = parentObjectGuid;
			SetObject(obj, true, -1L);
		}

		public int ProjectHandle { get { return _nProjectHandle; } internal set { _nProjectHandle = value; } }

		public Guid ObjectGuid => _objectGuid;

		public IObject Object => _obj;

		/// <summary>
		/// The object when it is loaded, else null (no loading is done here).
		/// </summary>
		public IObject CurrentObjectReference => _obj;

		public string Name { get { return _stName; } internal set { _stName = value ?? string.Empty; } }

		public Guid Namespace => _namespace;

		public Type ObjectType => _obj?.GetType() ?? _objectType;

		public Type[] EmbeddedObjectTypes => _obj?.EmbeddedObjects?.Select(e => e.GetType()).ToArray();

		public Guid[] SubObjectGuids => _subObjectGuids.ToArray();

		internal LList<Guid> SubObjectGuidList => _subObjectGuids;

		public bool OrderedSubObjects => ObjectType != null && typeof(IOrderedSubObjects).IsAssignableFrom(ObjectType);

		public int Index { get { return _nIndex; } internal set { _nIndex = value; } }

		public Guid ParentObjectGuid { get { return _parentObjectGuid; } internal set { _parentObjectGuid = value; } }

		public bool IsToModify { get { return _bIsToModify; } internal set { _bIsToModify = value; } }

		public IObjectProperty[] Properties => _properties.ToArray();

		public IObjectProperty GetProperty(Guid propertyGuid)
			=> _properties.FirstOrDefault(p => TypeGuidAttribute.FromObject(p).Guid == propertyGuid);

		public void AddProperty(IObjectProperty property)
		{
			RemoveProperty(TypeGuidAttribute.FromObject(property).Guid);
			_properties.Add(property);
		}

		public void RemoveProperty(Guid propertyGuid)
			=> _properties.RemoveAll(p => TypeGuidAttribute.FromObject(p).Guid == propertyGuid);

		/// <summary>
		/// Puts another object in place of the current one (undo of a merge).
		/// </summary>
		public void ReplaceObject(IObject obj)
			=> SetObject(obj, false, -1L);

		/// <summary>
		/// Takes the stored fields of another meta object (the object itself stays).
		/// </summary>
		public void CopyPropertiesFrom(MetaObject other)
		{
			_objectGuid = other._objectGuid;
			_stName = other._stName;
			_parentObjectGuid = other._parentObjectGuid;
			_subObjectGuids = new LList<Guid>(other._subObjectGuids);
			_nIndex = other._nIndex;
			_namespace = other._namespace;
			_objectType = other._objectType;
			_properties = new LList<IObjectProperty>(other._properties);
		}

		/// <summary>
		/// Sets the object; bNew and the timestamp are kept for the caller's bookkeeping only.
		/// </summary>
		public void SetObject(IObject obj, bool bNew, long lTimeStamp)
		{
			_obj = obj;
			if (obj != null)
			{
				_objectType = obj.GetType();
				_namespace = obj.Namespace;
				obj.MetaObject = this;
			}
		}
	}
}
