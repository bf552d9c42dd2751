using System;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigObject
{
	internal static class Common
	{
		/// <summary>
		/// True when the task runs with an interval (a cyclic task); only such tasks get interval
		/// checks, a dwInterval value and jitter distributions.
		/// </summary>
		public static bool HasKnownInterval(TaskConfigObject tco, ITaskObject to)
		{
			return to != null && to.KindOf == KindOfTask.Cyclic;
		}

		/// <summary>A task configuration holds tasks only.</summary>
		public static bool AcceptsChildObject(Type childObjectType)
		{
			return childObjectType != null && typeof(ITaskObject).IsAssignableFrom(childObjectType);
		}

		/// <summary>A task configuration sits directly below an application.</summary>
		public static bool AcceptsParentObject(IObject parentObject)
		{
			return parentObject is IApplicationObject;
		}

		public static int CheckRelationships(IObject parentObject, IObject[] childObjects)
		{
			return 0;
		}

		/// <summary>
		/// The application object above the object in the primary project, or null.
		/// </summary>
		public static IApplicationObject FindApplicationObject(Guid objectGuid)
		{
			if (APEnvironment.Engine.Projects.PrimaryProject == null)
				return null;
			int nProjectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
			for (Guid guid = objectGuid; guid != Guid.Empty; )
			{
				IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, guid);
				if (mos == null)
					return null;
				if (typeof(IApplicationObject).IsAssignableFrom(mos.ObjectType))
					return APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle, guid).Object as IApplicationObject;
				guid = mos.ParentObjectGuid;
			}
			return null;
		}

		public static string I18N(string stKey, params object[] args)
		{
			string st = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), stKey);
			return (args == null || args.Length == 0) ? st : string.Format(st, args);
		}
	}
}
