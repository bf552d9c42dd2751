/*
 * Collects the host services the licence manager reads. The constructor passes the new instance
 * and its runtime type to the component model singleton. Each property's attribute says how it is
 * supplied: a shared single instance, several instances, the frame form, or a non-shared single
 * instance, some of them marked Optional.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.DeviceEditor;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.LicenseManagement;

namespace LicenseManager
{
	internal class DependencyBag : IDependencyInjectable
	{
		public DependencyBag()
		{
			// This runs inside the constructor, so a bag is handed out only after this call has
			// returned. The private setters mean no other code in the document assigns these
			// properties.
			ComponentModel.Singleton.InjectDependencies( this, GetType() );
		}

		/// <summary>
		/// IDependencyInjectable requires this method; the bag has nothing more to do once its
		/// properties are set.
		/// </summary>
		public void InjectionComplete()
		{
		}

		[InjectSingleInstance( Shared = true )]
		public ISharedSingleInstanceProvider<IEngine> EngineProvider { get; private set; }

		[InjectSingleInstance( Shared = true )]
		public ISharedSingleInstanceProvider<IMessageServiceWithKeys> MessageServiceProvider { get; private set; }

		[InjectSingleInstance( Shared = true )]
		public ISharedSingleInstanceProvider<IObjectManager> ObjectManagerProvider { get; private set; }

		[InjectSingleInstance( Shared = true )]
		public ISharedSingleInstanceProvider<IOnlineManager> OnlineManagerProvider { get; private set; }

		/// <summary>
		/// This is the only shared provider marked Optional, so callers must not count on it being
		/// present.
		/// </summary>
		[InjectSingleInstance( Shared = true, Optional = true )]
		public ISharedSingleInstanceProvider<IManagedLibraryManager> ManagedLibraryManagerProvider { get; private set; }

		[InjectSingleInstance( Shared = true )]
		public ISharedSingleInstanceProvider<IOptionStorage> OptionStorageProvider { get; private set; }

		[InjectFrameForm]
		public IWinFormWrapperProxy FrameFormProxy { get; private set; }

		/// <summary>
		/// This supplies every installed licence provider, not just one.
		/// </summary>
		[InjectMultipleInstances]
		public IMultipleInstancesProvider<ILicenseProvider> LicenseProviders { get; private set; }

		/// <summary>
		/// This is optional and not shared. It matches ILicenseSelectionImageProvider, which lets
		/// an OEM replace the wizard's pictures.
		/// </summary>
		[InjectSingleInstance( Optional = true )]
		public ISingleInstanceProvider<ILicenseSelectionImageProvider> ImageProvider { get; private set; }

		[InjectSingleInstance]
		public ISingleInstanceProvider<ISelectDeviceService2> SelectDeviceServiceProvider { get; private set; }
	}
}
