/*
 * Gathers the host services the online manager uses. The constructor asks the component model to
 * fill each attributed property of this instance. Every setter is private, so only that injection
 * sets them, and they stay fixed for the bag's lifetime. Most entries are providers rather than
 * services, so callers fetch the service from the provider when they need it. The active profile
 * is the one value injected directly.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Online.OnlineManager;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.LanguageModelUtilities;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// Holds the host services injected into its properties on construction. Shared providers hand
	/// out one common instance; the others create a new one on each Create call.
	/// </summary>
	internal class DependencyBag : IDependencyInjectable
	{
		public DependencyBag()
		{
			// Injection runs inside the constructor, so every property is filled before the bag is
			// handed out. GetType() gives the runtime type, whose attributes decide what is
			// injected.
			ComponentModel.Singleton.InjectDependencies(this, GetType());
		}

		/// <summary>
		/// There is nothing to finish after injection: the properties need no checks or derived
		/// setup.
		/// </summary>
		public void InjectionComplete()
		{
		}

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IBPManager> BPMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ICompilerVersionManager7> CompilerVersionMgrProvider { get; private set; }

		/// <summary>
		/// Marked Optional, so a missing implementation is allowed here, unlike for the shared
		/// providers.
		/// </summary>
		[InjectMultipleInstances(Optional = true)]
		public IMultipleInstancesProvider<ILicensedSoftwareMetricCheckableDuringDownloadProvider> LicensedSoftwareMetricProvidersProvider { get; private set; }

		[InjectMultipleInstances(Optional = true)]
		public IMultipleInstancesProvider<ICustomDownloadTagProvider> CustomDownloadTagProvidersProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IDeviceRepository> DeviceRepositoryProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IDownloadInfoProvider> DownloadInfoProviderProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IEngine3> EngineProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ILMServiceProvider> LMServiceProviderProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ILanguageModelManager> LanguageModelMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ILanguageModelUtilities> LanguageModelUtilitiesProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IObjectManager> ObjectMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IOnlineManager> OnlineMgrProvider { get; private set; }

		/// <summary>
		/// This is the active profile itself rather than a provider, set through its own injection
		/// attribute.
		/// </summary>
		[InjectActiveProfile]
		public IProfileInformation ActiveProfile { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ISecurityEncryptionService> SecurityEncryptionServiceProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ITargetSettingsManager> TargetSettingsMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ITargetSettingsProvider> TargetSettingsProviderProvider { get; private set; }

		/// <summary>
		/// Unlike the shared providers above, these two hand out a new instance on each Create call
		/// and are marked Optional.
		/// </summary>
		[InjectSingleInstance(Optional = true)]
		public ISingleInstanceProvider<IDynamicModuleProvider> DynamicModuleProviderProvider { get; private set; }

		[InjectSingleInstance(Optional = true)]
		public ISingleInstanceProvider<IOnlineCodeStateProvider2> OnlineCodeStateProviderProvider { get; private set; }
	}
}
