using System.Collections.Generic;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.DeviceEditor;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.LicenseManagement;

namespace LicenseManager
{
	/// <summary>
	/// The host services the licence manager uses, injected once on first use.
	/// </summary>
	internal static class APEnvironment
	{
		private static readonly System.Lazy<DependencyBag> s_bag = new System.Lazy<DependencyBag>( () => new DependencyBag() );

		public static IEngine Engine => s_bag.Value.EngineProvider.Value;

		public static IMessageServiceWithKeys MessageService => s_bag.Value.MessageServiceProvider.Value;

		public static IObjectManager ObjectMgr => s_bag.Value.ObjectManagerProvider.Value;

		public static IOnlineManager OnlineMgr => s_bag.Value.OnlineManagerProvider.Value;

		public static IOptionStorage OptionStorage => s_bag.Value.OptionStorageProvider.Value;

		public static IWin32Window FrameForm => s_bag.Value.FrameFormProxy.FrameForm;

		/// <summary>
		/// Every registered licence provider, in registration order (a new instance each call).
		/// </summary>
		public static IEnumerable<ILicenseProvider> CreateLicenseProviders() => s_bag.Value.LicenseProviders.Create();

		/// <summary>
		/// An OEM's images for the selection wizard, or null when there is none.
		/// </summary>
		public static ILicenseSelectionImageProvider ImageProviderOrNull => s_bag.Value.ImageProvider.Create();

		public static ISelectDeviceService2 CreateSelectDeviceService() => s_bag.Value.SelectDeviceServiceProvider.Create();

		/// <summary>
		/// The library manager, or null when none is registered (then no library requires a licence).
		/// </summary>
		public static IManagedLibraryManager TryCreateManagedLibraryMgr() => s_bag.Value.ManagedLibraryManagerProvider.Value;

		/// <summary>
		/// The licence repository selection; this IDE has no licence repository, so there is none.
		/// </summary>
		public static ILicenseRepositoryService TryCreateLicenseRepositoryService() => null;
	}
}
