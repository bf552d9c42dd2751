/*
 * Holds the providers of host services that the component model fills in while the bag is
 * constructed. APEnvironment builds one lazily and reads the services through it. Shared single
 * providers are read through Value, and the unshared ones through Create on each use.
 */
namespace PELTELOR.ElreVia.ObjectCommands {

    using ELREVIA.InstallerIntegration;
    using ELREVIA.InstallerIntegration.RequiredAddOns;
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.ComponentModel;
    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Core.Messages;
    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.FdtIntegration;

    /// <summary>
    /// Its properties are filled by the component model in the constructor.
    /// </summary>
    internal class DependencyBag : IDependencyInjectable {

        public DependencyBag() {
            // The properties are filled here, before the constructor returns, so they can be read
            // as soon as the bag exists.
            ComponentModel.Singleton.InjectDependencies(this, GetType());
        }

        /// <summary>
        /// Left empty: the bag needs no step after injection.
        /// </summary>
        public void InjectionComplete() {
        }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IEngine3> EngineProvider { get; private set; }

        /// <summary>
        /// APEnvironment reads this with a null check and gives no owner window when it is missing.
        /// </summary>
        [InjectFrameForm]
        public IWinFormWrapperProxy FrameFormProxy { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IObjectManager> ObjectMgrProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IMessageServiceWithKeys> MessageServiceProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IMessageStorage> MessageStorageProvider { get; private set; }

        /// <summary>
        /// Also read with a null check; without it, APEnvironment falls back to the current
        /// profile.
        /// </summary>
        [InjectActiveProfile]
        public IProfileInformation ProfileInformation { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IStructuredViewDeterminator> StructuredViewDeterminatorProvider { get; private set; }

        /// <summary>
        /// Optional: the service may be absent, and APEnvironment passes its value on as possibly
        /// null.
        /// </summary>
        [InjectSingleInstance(Shared = true, Optional = true)]
        public ISharedSingleInstanceProvider<IFdtIntegration3> FdtIntegrationProvider { get; private set; }

        /// <summary>
        /// Unshared, so APEnvironment calls Create on each request instead of reading a kept Value.
        /// </summary>
        [InjectSingleInstance(Optional = true)]
        public ISingleInstanceProvider<IProfileExtensionService2> ProfileExtensionServiceProvider { get; private set; }

        [InjectSingleInstance(Optional = true)]
        public ISingleInstanceProvider<IProfileExtensionDialog2> ProfileExtensionDialogProvider { get; private set; }

        [InjectMultipleInstances(Shared = true, Optional = true)]
        public ISharedMultipleInstancesProvider<IHiddenObjectAdorner> HiddenObjectAdornersProvider { get; private set; }

        [InjectSingleInstance(Shared = true, Optional = true)]
        public ISharedSingleInstanceProvider<IRequiredAddOnsService> RequiredAddOnsServiceProvider { get; private set; }

        [InjectMultipleInstances(Shared = true, Optional = true)]
        public ISharedMultipleInstancesProvider<IRequiredTypeGuidProvider> RequiredTypeGuidProvidersProvider { get; private set; }
    }
}
