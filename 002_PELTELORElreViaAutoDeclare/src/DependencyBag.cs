/*
 * Collects the platform services this assembly needs, filled in by the component model's injection
 * when the constructor runs. APEnvironment builds it lazily. Providers marked Shared = true are
 * read through Value. Those without it are asked to Create. The auto-name service comes from an
 * any-instance provider chosen by type guid. The frame form arrives as a proxy.
 */
namespace PELTELOR.ElreVia.AutoDeclare
{
  using PELTELOR.ElreVia.Core;
  using PELTELOR.ElreVia.Core.Objects;
  using PELTELOR.ElreVia.Core.Views;
  using PELTELOR.ElreVia.Refactoring;
  using PELTELOR.ElreVia.Core.Online;
  using PELTELOR.ElreVia.OnlineUI;
  using PELTELOR.ElreVia.InputAssistant;
  using PELTELOR.ElreVia.Core.ComponentModel;
  using PELTELOR.ElreVia.ObjectCommands;
  using PELTELOR.ElreVia.Core.TargetSettings;
  using PELTELOR.ElreVia.LanguageModelUtilities;
  using PELTELOR.ElreVia.ObjectManagerUtilities;

  /// <summary>
  /// A bag with services needed in the assembly.
  /// </summary>
  internal class DependencyBag : IDependencyInjectable
  {
    public DependencyBag()
    {
      // Passing GetType() makes the injection scan the runtime type's attributed properties. Their
      // private setters are filled only by this call.
      ComponentModel.Singleton.InjectDependencies(this, GetType());
    }

    /// <summary>
    /// Called once injection has finished. There is nothing to complete here because every member
    /// is already set.
    /// </summary>
    public void InjectionComplete()
    {
    }

    /// <summary>
    /// Shared single instances are read through Value by APEnvironment.
    /// </summary>
    [InjectSingleInstance(Shared = true)]
    public ISharedSingleInstanceProvider<IOnlineManager11> OnlineMgrProvider { get; private set; }

    [InjectSingleInstance(Shared = true)]
    public ISharedSingleInstanceProvider<ITargetSettingsManager> TargetSettingsMgrProvider { get; private set; }

    [InjectSingleInstance(Shared = true)]
    public ISharedSingleInstanceProvider<ITargetSettingsProvider> TargetSettingsProviderProvider { get; private set; }

    /// <summary>
    /// Not shared. APEnvironment calls Create on each request instead of reading Value.
    /// </summary>
    [InjectSingleInstance()]
    public ISingleInstanceProvider<IStructuredTypesInputAssistantCategory> StructuredTypesInputAssistantCategoryProvider { get; private set; }

    [InjectSingleInstance()]
    public ISingleInstanceProvider<IInputAssistantService> InputAssistantServiceProvider { get; private set; }

    [InjectSingleInstance()]
    public ISingleInstanceProvider<IStandardTypesInputAssistantCategory> StandardTypesInputAssistantCategoryProvider { get; private set; }

    [InjectSingleInstance(Shared = true)]
    public ISharedSingleInstanceProvider<IObjectManager> ObjectMgrProvider { get; private set; }
    
    [InjectSingleInstance(Shared = true)]
    public ISharedSingleInstanceProvider<IOnlineUIServices> OnlineUIMgrProvider { get; private set; }
    
    /// <summary>
    /// Optional = true marks the only optional dependency here. APEnvironment exposes it through a
    /// method with a Try prefix.
    /// </summary>
    [InjectSingleInstance(Optional = true)]
    public ISingleInstanceProvider<IAddObjectService> AddObjectServiceProvider { get; private set; }
    
    [InjectSingleInstance(Shared = true)]
    public ISharedSingleInstanceProvider<IRefactoringService> RefactoringServiceProvider { get; private set; }
    
    [InjectSingleInstance(Shared = true)]
    public ISharedSingleInstanceProvider<IEngine3> EngineProvider { get; private set; }
    
    [InjectSingleInstance(Shared = true)]
    public ISharedSingleInstanceProvider<PELTELOR.ElreVia.Core.LanguageModel.ILanguageModelManager29> LanguageModelMgrProvider { get; private set; }
    
    [InjectSingleInstance(Shared = true)]
    public ISharedSingleInstanceProvider<IMessageServiceWithKeys> MessageServiceProvider { get; private set; }

    /// <summary>
    /// The frame form comes as a proxy. APEnvironment reads its FrameForm property each time it is
    /// needed.
    /// </summary>
    [InjectFrameForm()]
    public IWinFormWrapperProxy FrameFormProxy { get; private set; }

    /// <summary>
    /// Any-instance injection lets TryCreate choose an implementation by type guid at call time.
    /// </summary>
    [InjectAnyInstance()]
    public IAnyInstanceProvider<IAutoNameService> AnyAutoNameServiceProvider { get; private set; }

    [InjectSingleInstance(Shared = true)]
    public ISharedSingleInstanceProvider<ILanguageModelUtilities2> LanguageModelUtilitiesProvider { get; private set; }
    [InjectSingleInstance(Shared = true)]
    public ISharedSingleInstanceProvider<PELTELOR.ElreVia.Core.LanguageModel.ILMServiceProvider> LMServiceProviderProvider { get; private set; }
    [InjectSingleInstance(Shared = true)]
    public ISharedSingleInstanceProvider<IObjectManagerUtilities> ObjectMgrUtilitiesProvider { get; private set; }
    [InjectSingleInstance()]
    public ISingleInstanceProvider<PELTELOR.ElreVia.LanguageModelUtilities.IToolTipService2> ToolTipServiceProvider { get; private set; }
  }
}
