/*
 * Holds the target, container kind and online device that providers read. The values are set only
 * in the constructor, and the workstation caller passes a null device.
 */
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.LicenseManagement;

namespace LicenseManager
{
	internal class LicenseManagementContext : ILicenseContext
	{
		public LicenseContainer Container
		{
			get;
			private set;
		}

		public IOnlineDevice OnlineDevice
		{
			get;
			private set;
		}

		public LicenseTarget Target
		{
			get;
			private set;
		}

		public LicenseManagementContext( LicenseTarget target, LicenseContainer container, IOnlineDevice device )
		{
			Container = container;
			Target = target;
			OnlineDevice = device;
		}
	}
}
