/*
 * Gathers the editor's services in one object whose properties are filled by the component model
 * when it is constructed. Each property is a provider, not the service itself, and is read through
 * that provider where the editor needs it. Most providers are shared single instances marked
 * required. Three are unshared single instances: the diff table, the generic diff viewer and the
 * download item. Two are marked optional: the filter providers, which may be many, and the
 * required-library provider. The frame form and an any-instance provider use their own injection
 * attributes.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Security;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.ObjectManagerUtilities;
using PELTELOR.ElreVia.ProjectCompare;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// The injected services of the library manager editor.
    /// </summary>
    class DependencyBag : IDependencyInjectable
    {
        /// <summary>
        /// Constructing a bag is enough to get a filled one; no separate set-up call follows.
        /// </summary>
        public DependencyBag()
        {
            // Passes the runtime type, so the injection attributes on these properties are what
            // drive the injection.
            ComponentModel.Singleton.InjectDependencies(this, GetType());
        }

        /// <summary>
        /// Nothing has to be prepared after injection, so this stays empty.
        /// </summary>
        public void InjectionComplete()
        {
        }

        [InjectSingleInstance(Shared = true, Optional = false)]
        public ISharedSingleInstanceProvider<IMessageServiceWithKeys> MessageServiceProvider { get; private set; }

        [InjectSingleInstance(Shared = true, Optional = false)]
        public ISharedSingleInstanceProvider<ISecurityManager5> SecurityMgrProvider { get; private set; }

        [InjectSingleInstance(Shared = true, Optional = false)]
        public ISharedSingleInstanceProvider<IObjectManager> ObjectMgrProvider { get; private set; }

        [InjectSingleInstance(Shared = true, Optional = false)]
        public ISharedSingleInstanceProvider<IObjectManagerUtilities> ObjectMgrUtilitiesProvider { get; private set; }

        [InjectSingleInstance(Shared = true, Optional = false)]
        public ISharedSingleInstanceProvider<IEngine8> EngineProvider { get; private set; }

        [InjectSingleInstance(Shared = true, Optional = false)]
        public ISharedSingleInstanceProvider<IManagedLibraryManager11> ManagedLibraryMgrProvider { get; private set; }

        [InjectSingleInstance(Shared = true, Optional = false)]
        public ISharedSingleInstanceProvider<ITargetSettingsManager> TargetSettingsMgrProvider { get; private set; }

        [InjectSingleInstance(Shared = true, Optional = false)]
        public ISharedSingleInstanceProvider<LibraryLoader> LibraryLoaderProvider { get; private set; }

        /// <summary>
        /// One of only two members marked Optional = true, and the only one that may hold several
        /// instances: every registered filter provider, none or many.
        /// </summary>
        [InjectMultipleInstances(Shared = true, Optional = true)]
        public ISharedMultipleInstancesProvider<ILibraryFilterProvider> LibraryFilterProvidersProvider { get; private set; }

        [InjectSingleInstance(Shared = true, Optional = false)]
        public ISharedSingleInstanceProvider<IDeviceRepository> DeviceRepositoryProvider { get; private set; }

        /// <summary>
        /// The frame form wrapper comes from its own attribute, not from a shared provider.
        /// </summary>
        [InjectFrameForm()]
        public IWinFormWrapperProxy FrameFormProxy { get; private set; }

        /// <summary>
        /// Lets code ask for an instance of any type that has no property of its own here.
        /// </summary>
        [InjectAnyInstance()]
        public IAnyInstanceProvider<object> AnyProvider { get; private set; }

        [InjectSingleInstance(Shared = true, Optional = false)]
        public ISharedSingleInstanceProvider<ILanguageModelManager> LanguageModelMgrProvider { get; private set; }

        [InjectSingleInstance(Shared = true, Optional = false)]
        public ISharedSingleInstanceProvider<ICompilerVersionManager> CompilerVersionMgrProvider { get; private set; }

        [InjectSingleInstance(Shared = true, Optional = false)]
        public ISharedSingleInstanceProvider<ILMServiceProvider> LMServiceProviderProvider { get; private set; }

        /// <summary>
        /// Shared = false, as for the diff viewer and download item below, unlike the shared
        /// providers above.
        /// </summary>
        [InjectSingleInstance(Shared = false, Optional = false)]
        public ISingleInstanceProvider<IDiffModificationsTable> DiffModificationsTableProvider { get; private set; }

        [InjectSingleInstance(Shared = false, Optional = false)]
        public ISingleInstanceProvider<IDiffGenericViewer> GenericDiffViewProvider { get; private set; }

        [InjectSingleInstance(Shared = false, Optional = false)]
        public ISingleInstanceProvider<ILibraryDownloadItem> LibraryDownloadItemProvider { get; private set; }

        [InjectSingleInstance(Shared = true, Optional = false)]
        public ISharedSingleInstanceProvider<ILibraryDownloadManager> LibraryDownloadManagerProvider { get; private set; }

        /// <summary>
        /// The second optional member, next to the library filter providers.
        /// </summary>
        [InjectSingleInstance(Shared = true, Optional = true)]
        public ISharedSingleInstanceProvider<IRequiredLibraryProvider2> RequiredLibraryProviderProvider { get; private set; }
    }
}
