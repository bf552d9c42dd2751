/*
 * Collects the shared services this assembly uses as injected provider properties. Constructing
 * the bag asks the component model to fill each property marked InjectSingleInstance, and callers
 * then read a service through the provider's value. Shared providers hand out one instance common
 * to the host. The properties marked Optional may have no service behind them.
 */
namespace PELTELOR.ElreVia.TaskConfigObject
{
	using PELTELOR.ElreVia.Core;
	using PELTELOR.ElreVia.Core.ComponentModel;
	using PELTELOR.ElreVia.Core.LanguageModel;
	using PELTELOR.ElreVia.Core.Messages;
	using PELTELOR.ElreVia.Core.Objects;
	using PELTELOR.ElreVia.Core.TargetSettings;
	using PELTELOR.ElreVia.DeviceObject;
	using PELTELOR.ElreVia.LanguageModelUtilities;
	using PELTELOR.ElreVia.LibManObject;
	using PELTELOR.ElreVia.ObjectManagerUtilities;

	/// <summary>
	/// A bag with services needed in the assembly.
	/// </summary>
	internal class DependencyBag : IDependencyInjectable
	{
		/// <summary>
		/// Injection runs inside the constructor, so the bag is fully wired, or the injection call
		/// has failed, before any caller reads a provider.
		/// </summary>
		public DependencyBag()
		{
			ComponentModel.Singleton.InjectDependencies(this, GetType());
		}

		/// <summary>
		/// IDependencyInjectable requires this callback, which runs after injection; there is
		/// nothing further to set up here.
		/// </summary>
		public void InjectionComplete()
		{
		}

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IEngine> EngineProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IObjectManager> ObjectMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IObjectManagerUtilities> ObjectMgrUtilitiesProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ILanguageModelManager> LanguageModelMgrProvider { get; private set; }

		/// <summary>
		/// Marked Optional, so code that uses the language model utilities must handle a bag where
		/// this service is absent.
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = true)]
		public ISharedSingleInstanceProvider<ILanguageModelUtilities> LanguageModelUtilitiesProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ILMServiceProvider> LMServiceProviderProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ICompilerVersionManager> CompilerVersionMgrProvider { get; private set; }

		/// <summary>
		/// Optional, so the object works without a device manager.
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = true)]
		public ISharedSingleInstanceProvider<IDeviceManager> DeviceMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ITargetSettingsManager> TargetSettingsMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ITargetSettingsProvider> TargetSettingsProviderProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IMessageStorage> MessageStorageProvider { get; private set; }

		/// <summary>
		/// Optional: without a profiler, no profiling code is generated.
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = true)]
		public ISharedSingleInstanceProvider<IProfilerManager> ProfilerMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ILibraryLoader9> LibraryLoaderProvider { get; private set; }

		/// <summary>
		/// The only provider here that is neither shared nor of the shared provider type. It is
		/// also optional, so its users must handle its absence.
		/// </summary>
		[InjectSingleInstance(Optional = true)]
		public ISingleInstanceProvider<ILibraryPlaceholderResolution> PlaceholderResolutionProvider { get; private set; }
	}
}
