/*
 * Exposes the browser commands' shared services through static accessors, so commands can reach
 * the engine, object manager, language model, online services and helpers without wiring them up
 * themselves. Every accessor goes through one lazily built DependencyBag. That bag is created on
 * first use, and the component model fills its provider properties at that moment. Shared services
 * are read through each provider's Value. Per-use objects such as online variable references and
 * watch descriptions come from calling Create on their provider. No accessor touches the component
 * model until one of them is first called.
 */
using PELTELOR.ElreVia.BrowserCommands;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.LanguageModelUtilities;
using System;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.ObjectManagerUtilities;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.BrowserCommands
{
	internal static class APEnvironment
	{
        /// <summary>
        /// Each property reads s_bag.Value, so the first call from any accessor builds the
        /// DependencyBag and runs its injection.
        /// </summary>
        public static IOnlineManager11 OnlineMgr { get { return s_bag.Value.OnlineMgrProvider.Value; } }
        public static IObjectManager ObjectMgr { get { return s_bag.Value.ObjectMgrProvider.Value; } }
        public static IEngine Engine { get { return s_bag.Value.EngineProvider.Value; } }
        public static IMessageServiceWithKeys MessageService { get { return s_bag.Value.MessageServiceProvider.Value; } }
        public static ILanguageModelManager22 LanguageModelMgr { get { return s_bag.Value.LanguageModelMgrProvider.Value; } }
        public static ILanguageModelUtilities2 LanguageModelUtilities { get { return s_bag.Value.LanguageModelUtilitiesProvider.Value; } }
        public static IBrowserCommandHelper3 BrowserCommandHelper { get { return s_bag.Value.BrowserCommandHelperProvider.Value; } }
        /// <summary>
        /// Calls Create on the injected provider on every call, unlike the shared-service
        /// properties above, which read the provider's Value.
        /// </summary>
        public static IInterfaceOnlineVarRef CreateInterfaceOnlineVarRef() { return s_bag.Value.InterfaceOnlineVarRefProvider.Create(); }
        public static IInterfaceMonitoringHelper CreateInterfaceMonitoringHelper() { return s_bag.Value.InterfaceMonitoringHelperProvider.Create(); }
        public static IObjectManagerUtilities3 ObjectMgrUtilities { get { return s_bag.Value.ObjectMgrUtilitiesProvider.Value; } }
        public static IOnlineUIServices OnlineUIMgr { get { return s_bag.Value.OnlineUIMgrProvider.Value; } }
        public static IDynamicInterfaceInstanceWatchVarDescription CreateDynamicInterfaceInstanceWatchVarDescription() { return s_bag.Value.DynamicInterfaceInstanceWatchVarDescriptionProvider.Create(); }
        public static ITemporaryWatchVarOnlineVarRef CreateTemporaryWatchVarOnlineVarRef() { return s_bag.Value.TemporaryWatchVarOnlineVarRefProvider.Create(); }
        public static IPointerOnlineVarRef CreatePointerOnlineVarRef() { return s_bag.Value.PointerOnlineVarRefProvider.Create(); }

        /// <summary>
        /// Lazy&lt;T&gt; with only a factory uses ExecutionAndPublication mode, so concurrent first
        /// callers share a single DependencyBag and injection runs once.
        /// </summary>
        private static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());
    }

    /// <summary>
    /// Holds the injected providers that APEnvironment reads. Its properties have private setters
    /// and are assigned only by the component model's injection.
    /// </summary>
    internal class DependencyBag : IDependencyInjectable
    {
        public DependencyBag()
        {
            // Injection must finish inside the constructor, because APEnvironment dereferences the
            // provider properties as soon as Lazy.Value returns.
            ComponentModel.Singleton.InjectDependencies(this, GetType());
        }

        /// <summary>
        /// Nothing has to happen after injection, because every provider is used directly by
        /// APEnvironment.
        /// </summary>
        public void InjectionComplete()
        {
        }

        /// <summary>
        /// Shared=true marks these as shared single-instance providers, which are read through
        /// Value.
        /// </summary>
        [InjectSingleInstance(Shared=true)]
        public ISharedSingleInstanceProvider<IOnlineManager11> OnlineMgrProvider { get; private set; }
        [InjectSingleInstance(Shared=true)]
        public ISharedSingleInstanceProvider<IObjectManager> ObjectMgrProvider { get; private set; }
        [InjectSingleInstance(Shared=true)]
        public ISharedSingleInstanceProvider<IEngine> EngineProvider { get; private set; }
        [InjectSingleInstance(Shared=true)]
        public ISharedSingleInstanceProvider<IMessageServiceWithKeys> MessageServiceProvider { get; private set; }
        [InjectSingleInstance(Shared=true)]
        public ISharedSingleInstanceProvider<ILanguageModelManager22> LanguageModelMgrProvider { get; private set; }
        [InjectSingleInstance(Shared=true)]
        public ISharedSingleInstanceProvider<ILanguageModelUtilities2> LanguageModelUtilitiesProvider { get; private set; }
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IBrowserCommandHelper3> BrowserCommandHelperProvider { get; private set; }
        /// <summary>
        /// Properties without Shared are plain single-instance providers, which APEnvironment calls
        /// Create on.
        /// </summary>
        [InjectSingleInstance]
        public ISingleInstanceProvider<IInterfaceOnlineVarRef> InterfaceOnlineVarRefProvider { get; private set; }
        [InjectSingleInstance]
        public ISingleInstanceProvider<IInterfaceMonitoringHelper> InterfaceMonitoringHelperProvider { get; private set; }
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IObjectManagerUtilities3> ObjectMgrUtilitiesProvider { get; private set; }
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IOnlineUIServices> OnlineUIMgrProvider { get; private set; }

        [InjectSingleInstance]
        public ISingleInstanceProvider<IDynamicInterfaceInstanceWatchVarDescription> DynamicInterfaceInstanceWatchVarDescriptionProvider { get; private set; }

        [InjectSingleInstance]
        public ISingleInstanceProvider<ITemporaryWatchVarOnlineVarRef> TemporaryWatchVarOnlineVarRefProvider { get; private set; }
        [InjectSingleInstance]
        public ISingleInstanceProvider<IPointerOnlineVarRef> PointerOnlineVarRefProvider { get; private set; }
    }
}
