/*
 * Gives the assembly's code static access to platform services, all read through one DependencyBag
 * that is built on first use. Properties return the provider's Value. The Create and TryCreate
 * methods instead call the provider's Create or TryCreate on every call, so their results are not
 * cached here. FrameForm is read through a proxy rather than a provider.
 */
namespace PELTELOR.ElreVia.AutoDeclare
{
  using System;
  using PELTELOR.ElreVia.Core;
  using PELTELOR.ElreVia.Core.Objects;
  using PELTELOR.ElreVia.Core.Views;
  using PELTELOR.ElreVia.Refactoring;
  using PELTELOR.ElreVia.Core.Online;
  using PELTELOR.ElreVia.OnlineUI;
  using PELTELOR.ElreVia.InputAssistant;
  using PELTELOR.ElreVia.ObjectCommands;
  using PELTELOR.ElreVia.Core.TargetSettings;
  using PELTELOR.ElreVia.LanguageModelUtilities;
  using PELTELOR.ElreVia.ObjectManagerUtilities;

  /// <summary>
  /// Access to the services needed in the assembly.
  /// </summary>
  internal static class APEnvironment
  {
    /// <summary>
    /// Lazy with only a factory uses ExecutionAndPublication mode. The bag, and so the component
    /// model's injection, runs once, on the first access to any member, even when several threads
    /// race.
    /// </summary>
    private static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());

    public static IOnlineManager11 OnlineMgr
    {
      get { return s_bag.Value.OnlineMgrProvider.Value; }
    }

    public static IMessageServiceWithKeys MessageService
    {
      get { return s_bag.Value.MessageServiceProvider.Value; }
    }

    public static IWinFormWrapper FrameForm
    {
      // The proxy is injected with InjectFrameForm rather than as a provider, and its FrameForm is
      // read afresh on each access.
      get { return s_bag.Value.FrameFormProxy.FrameForm; }
    }

    public static ITargetSettingsManager TargetSettingsMgr
    {
      get { return s_bag.Value.TargetSettingsMgrProvider.Value; }
    }

    public static ITargetSettingsProvider TargetSettingsProvider
    {
      get { return s_bag.Value.TargetSettingsProviderProvider.Value; }
    }

    public static IStructuredTypesInputAssistantCategory CreateStructuredTypesInputAssistantCategory()
    {
      return s_bag.Value.StructuredTypesInputAssistantCategoryProvider.Create();
    }

    public static IInputAssistantService CreateInputAssistantService()
    {
      return s_bag.Value.InputAssistantServiceProvider.Create();
    }

    public static IStandardTypesInputAssistantCategory CreateStandardTypesInputAssistantCategory()
    {
      return s_bag.Value.StandardTypesInputAssistantCategoryProvider.Create();
    }

    public static IObjectManager ObjectMgr
    {
      get { return s_bag.Value.ObjectMgrProvider.Value; }
    }

    public static IOnlineUIServices OnlineUIMgr
    {
      get { return s_bag.Value.OnlineUIMgrProvider.Value; }
    }

    /// <summary>
    /// The backing provider is declared with Optional = true in DependencyBag, unlike the other
    /// single-instance providers.
    /// </summary>
    public static IAddObjectService TryCreateAddObjectService()
    {
      return s_bag.Value.AddObjectServiceProvider.Create();
    }

    public static IRefactoringService RefactoringService
    {
      get { return s_bag.Value.RefactoringServiceProvider.Value; }
    }

    public static IEngine3 Engine
    {
      get { return s_bag.Value.EngineProvider.Value; }
    }

    public static PELTELOR.ElreVia.Core.LanguageModel.ILanguageModelManager29 LanguageModelMgr
    {
      get { return s_bag.Value.LanguageModelMgrProvider.Value; }
    }

    /// <summary>
    /// The type guid is handed unchanged to the any-instance provider, so which implementation
    /// comes back, if any, depends on that guid.
    /// </summary>
    public static IAutoNameService TryCreateAutoNameService(Guid typeGuid)
    {
      return s_bag.Value.AnyAutoNameServiceProvider.TryCreate(typeGuid);
    }

    public static ILanguageModelUtilities2 LanguageModelUtilities
    {
      get { return s_bag.Value.LanguageModelUtilitiesProvider.Value; }
    }

    public static PELTELOR.ElreVia.Core.LanguageModel.ILMServiceProvider LMServiceProvider
    {
      get { return s_bag.Value.LMServiceProviderProvider.Value; }
    }

    public static IObjectManagerUtilities ObjectMgrUtilities
    {
      get { return s_bag.Value.ObjectMgrUtilitiesProvider.Value; }
    }

    public static PELTELOR.ElreVia.LanguageModelUtilities.IToolTipService2 CreateToolTipService()
    {
      return s_bag.Value.ToolTipServiceProvider.Create();
    }
  }
}
