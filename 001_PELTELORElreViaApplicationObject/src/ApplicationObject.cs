using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.ApplicationObject
{
	/// <summary>
	/// The application object: the node of a PLC logic (or of a parent application) under which the
	/// code of one PLC application lives, e.g. its task configuration and its POUs.
	/// </summary>
	[TypeGuid("{2BB4C616-7E98-4C2C-9D9E-7167725F7191}")]
	[StorageVersion("3.3.0.0")]
	public class ApplicationObject : GenericObject2, IApplicationObject, IOnlineApplicationObject
	{
		private IMetaObject _metaObject;

		public IMetaObject MetaObject
		{
			get { return _metaObject; }
			set { _metaObject = value; }
		}

		public Guid Namespace
		{
			get { return Guid.Empty; }
		}

		public IEmbeddedObject[] EmbeddedObjects
		{
			get { return null; }
		}

		public IUniqueIdGenerator UniqueIdGenerator
		{
			get { return null; }
		}

		public bool CheckName(string stName)
		{
			return !string.IsNullOrEmpty(stName);
		}

		public bool CanRename
		{
			get { return true; }
		}

		public string GetPositionText(long nPosition)
		{
			return _metaObject != null ? _metaObject.Name : string.Empty;
		}

		/// <summary>An application sits below a device, a PLC logic or another application.</summary>
		public bool AcceptsParentObject(IObject parentObject)
		{
			return parentObject != null && !(parentObject is IApplicationObject && parentObject == this);
		}

		public string GetContentString(ref long nPosition, ref int nLength, bool bWord)
		{
			return null;
		}

		public bool AcceptsChildObject(Type childObjectType)
		{
			return true;
		}

		public int CheckRelationships(IObject parentObject, IObject[] childObjects)
		{
			return 0;
		}

		/// <summary>The application this one lies directly under, or Guid.Empty below a PLC logic.</summary>
		public Guid ParentApplicationGuid
		{
			get
			{
				if (_metaObject == null || _metaObject.ParentObjectGuid == Guid.Empty
					|| !APEnvironment.ObjectMgr.ExistsObject(_metaObject.ProjectHandle, _metaObject.ParentObjectGuid))
					return Guid.Empty;
				IMetaObjectStub parent = APEnvironment.ObjectMgr.GetMetaObjectStub(_metaObject.ProjectHandle, _metaObject.ParentObjectGuid);
				return typeof(IApplicationObject).IsAssignableFrom(parent.ObjectType) ? parent.ObjectGuid : Guid.Empty;
			}
		}
	}
}
