using System;
using System.Text.RegularExpressions;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigEditor
{
	/// <summary>
	/// What the editor's parts share: the texts, the application and device above an object, the
	/// online state of a task configuration and the identifier rule.
	/// </summary>
	internal static class Helper
	{
		/// <summary>The structured view of the devices tree.</summary>
		internal static readonly Guid GUID_SVDEVICES = new Guid("{D9B2B2CC-EA99-4c3b-AA42-1E5C49E65B84}");

		private static readonly Regex s_identifier = new Regex("^[A-Za-z_][A-Za-z0-9_]*$");

		internal static string I18N(string stKey)
		{
			return APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), stKey);
		}

		/// <summary>True while the application of the task configuration is logged in.</summary>
		internal static bool IsOnline(ITaskConfigObject tco)
		{
			if (tco == null || tco.MetaObject == null || APEnvironment.OnlineMgr == null)
				return false;
			Guid guidApplication = GetApplicationGuid(tco.MetaObject);
			if (guidApplication == Guid.Empty)
				return false;
			IOnlineApplication app = APEnvironment.OnlineMgr.GetApplication(guidApplication);
			return app != null && app.IsLoggedIn;
		}

		/// <summary>The application above the object, Guid.Empty for none.</summary>
		internal static Guid GetApplicationGuid(IMetaObject mo)
		{
			IApplicationObject app = FindApplicationObject(mo);
			return app == null || app.MetaObject == null ? Guid.Empty : app.MetaObject.ObjectGuid;
		}

		internal static IApplicationObject FindApplicationObject(IMetaObject mo)
		{
			return FindAbove<IApplicationObject>(mo);
		}

		internal static IDeviceObject FindDeviceObject(IMetaObject mo)
		{
			return FindAbove<IDeviceObject>(mo);
		}

		/// <summary>An IEC identifier: letters, digits and single underscores, not starting with a digit.</summary>
		internal static bool CheckIdentifier(string stIdentifier)
		{
			return !string.IsNullOrEmpty(stIdentifier) && s_identifier.IsMatch(stIdentifier) && !stIdentifier.Contains("__");
		}

		private static T FindAbove<T>(IMetaObject mo) where T : class
		{
			if (mo == null)
				return null;
			for (Guid guid = mo.ParentObjectGuid; guid != Guid.Empty; )
			{
				if (!APEnvironment.ObjectMgr.ExistsObject(mo.ProjectHandle, guid))
					return null;
				IMetaObject parent = APEnvironment.ObjectMgr.GetObjectToRead(mo.ProjectHandle, guid);
				T found = parent.Object as T;
				if (found != null)
					return found;
				guid = parent.ParentObjectGuid;
			}
			return null;
		}
	}
}
