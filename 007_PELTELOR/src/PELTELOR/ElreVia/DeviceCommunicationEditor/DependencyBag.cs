/*
 * Collects the host services of the device communication editor: engine, message service, object
 * manager and option storage as shared providers, plus the main frame form as a proxy. The
 * constructor runs the component model's injection, and APEnvironment creates the single instance
 * lazily.
 */
namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.ComponentModel;

    internal class DependencyBag : IDependencyInjectable
    {
        public DependencyBag()
        {
            // Injection happens inside the constructor, so the properties are filled once new
            // returns.
            ComponentModel.Singleton.InjectDependencies(this, GetType());
        }

        public void InjectionComplete()
        {
        }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IEngine> EngineProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IMessageServiceWithKeys> MessageServiceProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<PELTELOR.ElreVia.Core.Objects.IObjectManager> ObjectMgrProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<PELTELOR.ElreVia.Core.Options.IOptionStorage> OptionStorageProvider { get; private set; }

        /// <summary>
        /// The frame form comes through a proxy, not a provider; APEnvironment reads it from
        /// FrameFormProxy.FrameForm.
        /// </summary>
        [InjectFrameForm()]
        public IWinFormWrapperProxy FrameFormProxy { get; private set; }
    }
}
