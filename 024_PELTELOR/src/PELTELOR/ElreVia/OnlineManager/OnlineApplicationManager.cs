using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// The online manager: one online application per application object and one online device per
	/// device object of the primary project. The events of every application it handed out are
	/// raised again here.
	/// </summary>
	[TypeGuid("{6E9A3F51-8C2B-4D7A-9B14-3A5C0E7D2F68}")]
	public class OnlineApplicationManager : IOnlineManager13
	{
		private readonly Dictionary<Guid, OnlineApplication> _applications = new Dictionary<Guid, OnlineApplication>();
		private readonly Dictionary<Guid, OnlineDevice> _devices = new Dictionary<Guid, OnlineDevice>();

		public event BeforeApplicationLoginEventHandler BeforeApplicationLogin;
		public event AfterApplicationLoginEventHandler AfterApplicationLogin;
		public event BeforeApplicationLogoutEventHandler BeforeApplicationLogout;
		public event AfterApplicationLogoutEventHandler AfterApplicationLogout;
		public event BeforeApplicationDownloadEventHandler BeforeApplicationDownload;
		public event AfterApplicationDownloadEventHandler AfterApplicationDownload;
		public event ApplicationStateChangedEventHandler ApplicationStateChanged;
		public event CurrentPositionChangedEventHandler CurrentPositionChanged;

		/// <summary>
		/// The online application of an application object of the primary project; null when there
		/// is no such object or it lies under no device.
		/// </summary>
		public IOnlineApplication GetApplication(Guid guidApplication)
		{
			lock (_applications)
			{
				if (_applications.TryGetValue(guidApplication, out OnlineApplication app))
					return app;
			}
			Guid guidDevice = FindDevice(guidApplication);
			if (guidDevice == Guid.Empty)
				return null;
			OnlineApplication created = new OnlineApplication(guidApplication, (OnlineDevice)GetOnlineDevice(guidDevice));
			created.BeforeApplicationLogin += (s, e) => BeforeApplicationLogin?.Invoke(s, e);
			created.AfterApplicationLogin += (s, e) => AfterApplicationLogin?.Invoke(s, e);
			created.BeforeApplicationLogout += (s, e) => BeforeApplicationLogout?.Invoke(s, e);
			created.AfterApplicationLogout += (s, e) => AfterApplicationLogout?.Invoke(s, e);
			created.BeforeApplicationDownload += (s, e) => BeforeApplicationDownload?.Invoke(s, e);
			created.AfterApplicationDownload += (s, e) => AfterApplicationDownload?.Invoke(s, e);
			created.ApplicationStateChanged += (s, e) => ApplicationStateChanged?.Invoke(s, e);
			created.CurrentPositionChanged += (s, e) => CurrentPositionChanged?.Invoke(s, e);
			lock (_applications)
			{
				if (_applications.TryGetValue(guidApplication, out OnlineApplication app))
					return app;
				_applications[guidApplication] = created;
			}
			return created;
		}

		/// <summary>The online device of a device object of the primary project, or null.</summary>
		public IOnlineDevice GetOnlineDevice(Guid guidDevice)
		{
			lock (_devices)
			{
				if (!_devices.TryGetValue(guidDevice, out OnlineDevice device))
				{
					if (OnlineDevice.GetDeviceObjectFromGuid(guidDevice) == null)
						return null;
					_devices[guidDevice] = device = new OnlineDevice(guidDevice);
				}
				return device;
			}
		}

		/// <summary>
		/// An online device for a device that is not in the project, reached at the address and
		/// checked against the identification.
		/// </summary>
		public IOnlineDevice CreateOnlineDevice(string stTargetName, IDeviceAddress address, IDeviceIdentification deviceIdentification, bool bTemporary)
		{
			return new OnlineDevice(address?.ToString() ?? stTargetName, deviceIdentification);
		}

		/// <summary>
		/// A watch of the variable in its application; it is read with the application's next
		/// monitoring cycle.
		/// </summary>
		public IOnlineVarRef CreateWatch(IVarRef varRef)
		{
			OnlineVarRef watch = new OnlineVarRef(varRef);
			(GetApplication(varRef.ApplicationGuid) as OnlineApplication)?.AddMonitoringExpression(watch);
			return watch;
		}

		/// <summary>The stand-in devices offer every debugging feature to a logged-in application.</summary>
		public bool CheckOnlineApplicationFeatureSupport(OnlineFeatureEnum feature, IOnlineApplication application)
		{
			return application != null && application.IsLoggedIn;
		}

		public bool CheckActiveApplicationFeatureSupport(OnlineFeatureEnum feature)
		{
			IProject project = APEnvironment.Engine.Projects.PrimaryProject;
			Guid guidActive = project?.ActiveApplication ?? Guid.Empty;
			return guidActive != Guid.Empty && CheckOnlineApplicationFeatureSupport(feature, GetApplication(guidActive));
		}

		/// <summary>Nothing about the features is kept between calls.</summary>
		public void UpdateFeatureSupport(IProject oldProject, IProject newProject)
		{
		}

		/// <summary>The nearest device object above the object, or Guid.Empty.</summary>
		private static Guid FindDevice(Guid guidObject)
		{
			IProject project = APEnvironment.Engine.Projects.PrimaryProject;
			if (project == null)
				return Guid.Empty;
			Guid guid = guidObject;
			while (guid != Guid.Empty && APEnvironment.ObjectMgr.ExistsObject(project.Handle, guid))
			{
				IMetaObjectStub stub = APEnvironment.ObjectMgr.GetMetaObjectStub(project.Handle, guid);
				if (typeof(IDeviceObject).IsAssignableFrom(stub.ObjectType))
					return guid;
				guid = stub.ParentObjectGuid;
			}
			return Guid.Empty;
		}
	}
}
