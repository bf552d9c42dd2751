/*
 * Holds the providers that APEnvironment reads. The constructor asks the component model to fill
 * every property that has an injection attribute. The shared single-instance attributes give
 * providers whose Value is read for each service. The plain ones give providers used through
 * Create. The frame form comes through its own proxy.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.ProjectInfoObject;

namespace PELTELOR.ElreVia.BuildCommands
{
	/// <summary>
	/// A bag with services needed in the assembly.
	/// </summary>
	internal class DependencyBag : IDependencyInjectable
	{
		public DependencyBag()
		{
			// Passes the runtime type so the attributes on this class's properties are found.
			// Until this returns, the properties keep their default null, so nothing may read them
			// earlier.
			ComponentModel.Singleton.InjectDependencies(this, GetType());
		}

		/// <summary>
		/// Nothing to finish after injection, because the bag only stores the providers.
		/// </summary>
		public void InjectionComplete()
		{
		}

		/// <summary>
		/// Shared = true: APEnvironment takes these services through Value.
		/// </summary>
		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IEngine> EngineProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ILanguageModelManager> LanguageModelMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IMessageStorage> MessageStorageProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IMessageServiceWithKeys> MessageServiceProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ILibraryLoader12> LibraryLoaderProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IManagedLibraryManager> ManagedLibraryMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IObjectManager> ObjectMgrProvider { get; private set; }

		/// <summary>
		/// The proxy is kept, not the form, and APEnvironment reads FrameForm from it each time.
		/// </summary>
		[InjectFrameForm()]
		public IWinFormWrapperProxy FrameFormProxy { get; private set; }

		/// <summary>
		/// Not shared: these providers are used through Create, one object per call.
		/// </summary>
		[InjectSingleInstance()]
		public ISingleInstanceProvider<IVersion> VersionProvider { get; private set; }

		[InjectSingleInstance()]
		public ISingleInstanceProvider<IRTSComponentExporter4> RTSComponentExporterProvider { get; private set; }
	}
}
