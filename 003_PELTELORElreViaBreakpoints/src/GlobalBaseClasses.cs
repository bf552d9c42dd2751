using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.LibManEditor;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.ActionObject;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.STObject;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.OnlineCommands;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ElreVia.IECTextEditor;
using System.Collections.Generic;
using System;

namespace PELTELOR.ElreVia.Breakpoints {
    /// <summary>
    /// APEnvironment keeps global objects and instances required by the addon's classes. 
    /// Use the DLL generator extension to add named constructor calls for global 
    /// classes and instances. If there are no globals the APEnvironment is no longer 
    /// generated and you can remove the file. 
    /// </summary>
    internal static class APEnvironment {
        /// <summary>
        /// Provides access to the message output window
        /// </summary>
        public static IMessageServiceWithKeys MessageService => s_bag.Value.MessageServiceProvider.Value;

        /// <summary>
        /// Gives access to the global IWinFormWrapper instance.
        /// </summary>
        public static IWinFormWrapper FrameForm => s_bag.Value.FrameFormProxy.FrameForm;

        /// <summary>
        /// Provides methods for connecting to devices.
        /// </summary>
        public static IOnlineManager13 OnlineMgr => s_bag.Value.OnlineMgrProvider.Value;

        /// <summary>
        /// Provides access to application and project layer target settings.
        /// </summary>
        public static ITargetSettingsManager TargetSettingsMgr => s_bag.Value.TargetSettingsMgrProvider.Value;

        /// <summary>
        /// Provides access to applicable target settings.
        /// </summary>
        public static ITargetSettingsProvider TargetSettingsProvider => s_bag.Value.TargetSettingsProviderProvider.Value;

        /// <summary>
        /// Allows to perform operations on objects.
        /// </summary>
        public static IObjectManager8 ObjectMgr => s_bag.Value.ObjectMgrProvider.Value;

        /// <summary>
        /// Provides online services in addition to IOnlineManager.
        /// </summary>
        public static IOnlineUIServices OnlineUIMgr => s_bag.Value.OnlineUIMgrProvider.Value;

        /// <summary>
        /// Creates a login service that creates login windows and optionally asks and selects applications to load.
        /// </summary>
        public static ILoginService CreateLoginServiceWrapper() => s_bag.Value.LoginServiceWrapperProvider.Create();

        /// <summary>
        /// Creates a binary archive writer object
        /// </summary>
        public static IArchiveWriter CreateNewBinaryArchiveWriter() => s_bag.Value.NewBinaryArchiveWriterProvider.Create();

        /// <summary>
        /// Provides loading of libraries.
        /// </summary>
        public static ILibraryLoader12 LibraryLoader => s_bag.Value.LibraryLoaderProvider.Value;

        /// <summary>
        /// Gather source info for already loaded source libraries.
        /// </summary>
        public static IReloadedSourceLibraries ReloadedSourceLibraries => s_bag.Value.ReloadedSourceLibrariesProvider.Value;

        /// <summary>
        /// Provides a function to compile expressions.
        /// </summary>
        public static ILanguageModelUtilities2 LanguageModelUtilities => s_bag.Value.LanguageModelUtilitiesProvider.Value;

        /// <summary>
        /// Maintains bookkeeping of breakpoints in the project.
        /// </summary>
        public static BPManager BPMgr => s_bag.Value.BPMgrProvider.Value;

        /// <summary>
        /// Allows to register option pages and to store persistent values.
        /// </summary>
        public static IOptionStorage OptionStorage => s_bag.Value.OptionStorageProvider.Value;

        /// <summary>
        /// Allows to create a plain text editor for one line inputs.
        /// </summary>
        public static ISingleLineIECTextEditor12 CreateSingleLineIECTextEditor() => s_bag.Value.SingleLineIECTextEditorProvider.Create();

        /// <summary>
        /// Provides general services of ELREVIA such as blocking or progress notification.
        /// </summary>
        public static IEngine Engine => s_bag.Value.EngineProvider.Value;

        /// <summary>
        /// Allows to get infos about code of an object.
        /// </summary>
        public static ILanguageModelManager30 LanguageModelMgr => s_bag.Value.LanguageModelMgrProvider.Value;

        /// <summary>
        /// Provides access to compiler version related parameters (business logic).
        /// </summary>
        public static ICompilerVersionManager6 CompilerVersionMgr => s_bag.Value.CompilerVersionMgrProvider.Value;

        /// <summary>
        /// Provides an editor view factory to create an editor for a type identified by a GUID.
        /// </summary>
        public static IModelessEditorViewFactory TryCreateModelessEditorViewFactory(Guid typeGuid) => s_bag.Value.AnyModelessEditorViewFactoryProvider.TryCreate(typeGuid);

        /// <summary>
        /// Provides input assistant service
        /// </summary>
        public static IInputAssistantService CreateInputAssistantService() => s_bag.Value.InputAssistantServiceProvider.Create();

        /// <summary>
        /// Creates an input assistant category to display online variable and programs
        /// </summary>
        public static IInputAssistantCategory CreateWatchVariablesInputAssistantCategory() => s_bag.Value.WatchVariablesInputAssistantCategoryProvider.Create();

        /// <summary>
        /// DeviceObjects and their children can be hidden by this service
        /// </summary>
        public static IEnumerable<IHiddenObjectAdorner> HiddenObjectAdorners => s_bag.Value.HiddenObjectAdornersProvider.Value;

        /// <summary>
        /// Creates a multi-line text editor.
        /// </summary>
        public static IIECTextEditor7 CreateIECTextEditor() => s_bag.Value.IECTextEditorProvider.Create();

        /// <summary>
        /// Creates an interface for a Structured Text Implementation.
        /// </summary>
        public static ISTImplementationObject CreateSTImplementationObject() => s_bag.Value.STImplementationObjectProvider.Create();

        /// <summary>
        /// Allows to create an object that can store editor infos about an action.
        /// </summary>
        public static IActionObject2 CreateActionObject() => s_bag.Value.ActionObjectProvider.Create();

        /// <summary>
        /// Provides access to devices.
        /// </summary>
        public static IDeviceManager DeviceMgr => s_bag.Value.DeviceMgrProvider.Value;

        /// <summary>
        /// Provides access to infos about properties available in IEC expressions.
        /// </summary>
        public static ILMServiceProvider LMServiceProvider => s_bag.Value.LMServiceProviderProvider.Value;

        /// <summary>
        /// Creates an Instance of the IIntellisenseIconProvidingService
        /// </summary>
        public static IIntellisenseIconProvidingService CreateIntellisenseIconProvidingService() => s_bag.Value.IntellisenseIconProvidingServiceProvider.Create();
        //DLLGenerator End APEnvironment.cs
        #region Dependency Injection

        static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());

        #endregion
    }

    /// <summary>
    /// Holds the host services injected into its properties on construction. APEnvironment creates
    /// it lazily on first access.
    /// </summary>
    class DependencyBag : IDependencyInjectable {
        public DependencyBag() {
            ComponentModel.Singleton.InjectDependencies(this, GetType());
        }

        public void InjectionComplete() {
        }

        #region Current Dependencies
        /// <summary>
        /// Properties marked Shared resolve to one shared host instance, while the rest provide a
        /// Create method for new instances.
        /// </summary>
        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IOnlineManager13> OnlineMgrProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<ITargetSettingsManager> TargetSettingsMgrProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<ITargetSettingsProvider> TargetSettingsProviderProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IObjectManager8> ObjectMgrProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IOnlineUIServices> OnlineUIMgrProvider { get; private set; }

        [InjectSingleInstance]
        public ISingleInstanceProvider<ILoginService> LoginServiceWrapperProvider { get; private set; }

        [InjectSingleInstance]
        public ISingleInstanceProvider<IArchiveWriter> NewBinaryArchiveWriterProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<ILibraryLoader12> LibraryLoaderProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IReloadedSourceLibraries> ReloadedSourceLibrariesProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<ILanguageModelUtilities2> LanguageModelUtilitiesProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<BPManager> BPMgrProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IOptionStorage> OptionStorageProvider { get; private set; }

        [InjectSingleInstance]
        public ISingleInstanceProvider<ISingleLineIECTextEditor12> SingleLineIECTextEditorProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IEngine> EngineProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<ILanguageModelManager30> LanguageModelMgrProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<ICompilerVersionManager6> CompilerVersionMgrProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IMessageServiceWithKeys> MessageServiceProvider { get; private set; }

        [InjectSingleInstance]
        public ISingleInstanceProvider<IInputAssistantService> InputAssistantServiceProvider { get; private set; }

        [InjectSingleInstance]
        public ISingleInstanceProvider<IInputAssistantCategory> WatchVariablesInputAssistantCategoryProvider { get; private set; }

        [InjectFrameForm]
        public IWinFormWrapperProxy FrameFormProxy { get; private set; }

        /// <summary>
        /// Gives access to IModelessEditorViewFactory instances for various view types.
        /// </summary>
        [InjectAnyInstance]
        public IAnyInstanceProvider<IModelessEditorViewFactory> AnyModelessEditorViewFactoryProvider { get; private set; }

        /// <summary>
        /// DeviceObjects and their children can be hidden by this service
        /// </summary>
        [InjectMultipleInstances(Shared = true, Optional = true)]
        public ISharedMultipleInstancesProvider<IHiddenObjectAdorner> HiddenObjectAdornersProvider { get; private set; }

        [InjectSingleInstance]
        public ISingleInstanceProvider<IIECTextEditor7> IECTextEditorProvider { get; private set; }

        [InjectSingleInstance]
        public ISingleInstanceProvider<ISTImplementationObject> STImplementationObjectProvider { get; private set; }

        [InjectSingleInstance]
        public ISingleInstanceProvider<IActionObject2> ActionObjectProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IDeviceManager> DeviceMgrProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<ILMServiceProvider> LMServiceProviderProvider { get; private set; }

        [InjectSingleInstance]
        public ISingleInstanceProvider<IIntellisenseIconProvidingService> IntellisenseIconProvidingServiceProvider { get; private set; }
        #endregion
    }
}
