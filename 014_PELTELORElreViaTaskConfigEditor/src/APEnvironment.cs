/*
 * Gives the task configuration editor one static access point to the environment's services and
 * factories. A single DependencyBag is built lazily, through Lazy<T>, on the first access to any
 * member. Each property then reads the matching provider's Value, and each Create method calls the
 * matching provider's Create. Callers never hold the bag itself, so there is no setup order to
 * follow beyond the environment being able to build the bag when it is first touched.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.ObjectManagerUtilities;

using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.ProjectCompare;
using UndoManagerNS = PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ImplementationObject;
using PELTELOR.ElreVia.POUObject;

namespace PELTELOR.ElreVia.TaskConfigEditor
{
  internal static class APEnvironment
  {
    #region Lazy Load Dependencies

    /// <summary>
    /// Lazy&lt;T&gt; in its default mode runs this factory once, even under concurrent first
    /// access. If the DependencyBag constructor throws, that exception is cached and rethrown on
    /// every later read of any member.
    /// </summary>
    private static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());

    #endregion

    public static IMessageServiceWithKeys MessageService { get { return s_bag.Value.MessageServiceProvider.Value; } }

    public static IOnlineManager3 OnlineMgr { get { return s_bag.Value.OnlineMgrProvider.Value; } }

    public static IDeviceManager DeviceMgrOrNull { get { return s_bag.Value.DeviceMgrProvider.Value; } }

    public static ITargetSettingsManager TargetSettingsMgr { get { return s_bag.Value.TargetSettingsMgrProvider.Value; } }

		public static ITargetSettingsProvider TargetSettingsProvider { get { return s_bag.Value.TargetSettingsProviderProvider.Value; } }

		public static PELTELOR.ElreVia.Core.Objects.IObjectManager8 ObjectMgr { get { return s_bag.Value.ObjectMgrProvider.Value; } }
		public static IOnlineUIServices5 OnlineUIMgr { get { return s_bag.Value.OnlineUIMgrProvider.Value; } }

		/// <summary>
		/// Hands back whatever the placeholder resolution provider creates, with no check or
		/// wrapping of its own.
		/// </summary>
		public static ILibraryPlaceholderResolution TryCreatePlaceholderResolution()
		{
			return s_bag.Value.PlaceholderResolutionProvider.Create();
		}

		/// <summary>
		/// Read from the same provider that TryCreatePlaceholderResolution uses, so the guid and
		/// the created instances come from one source.
		/// </summary>
		public static Guid PlaceholderResolutionTypeGuid { get { return s_bag.Value.PlaceholderResolutionProvider.TypeGuid; } }

		public static ILibraryLoader9 LibraryLoader { get { return s_bag.Value.LibraryLoaderProvider.Value; } }

		public static IPOUObject CreatePOUObject()
		{
			return s_bag.Value.POUObjectProvider.Create();
		}

		public static IOptionStorage OptionStorage { get { return s_bag.Value.OptionStorageProvider.Value; } }

		public static IEngine Engine { get { return s_bag.Value.EngineProvider.Value; } }

		public static IDiffGenericViewer CreateGenericDiffView()
		{
			return s_bag.Value.GenericDiffViewProvider.Create();
		}

		public static IDiffGenericModificationsTable CreateDiffModificationsTable()
		{
			return s_bag.Value.DiffModificationsTableProvider.Create();
		}

		public static IDiffGenericListModificationAlgorithm CreateDiffGenericListModification()
		{
			return s_bag.Value.DiffGenericListModificationProvider.Create();
		}

		public static ILanguageModelManager21 LanguageModelMgr { get { return s_bag.Value.LanguageModelMgrProvider.Value; } }

		public static ILanguageModelUtilities2 LanguageModelUtilities { get { return s_bag.Value.LanguageModelUtilitiesProvider.Value; } }

		/// <summary>
		/// Delegates to the provider's Create on every call and does not cache the sequence here.
		/// </summary>
		public static IEnumerable<IImplementationObjectFactory> CreateImplementationObjectFactories()
		{
			return s_bag.Value.ImplementationObjectFactoriesProvider.Create();
		}

		/// <summary>
		/// Each call goes to the provider's Create; whether a new undo manager comes back depends
		/// on that provider.
		/// </summary>
		public static IUndoManager CreateUndoMgr()
		{
			return s_bag.Value.UndoMgrProvider.Create();
		} 	

		public static ICompilerVersionManager6 CompilerVersionMgr { get { return s_bag.Value.CompilerVersionMgrProvider.Value; } }

    public static IObjectManagerUtilities ObjectMgrUtilities { get { return s_bag.Value.ObjectMgrUtilitiesProvider.Value; } }

    /// <summary>
    /// Reads the same OnlineUIMgrProvider as OnlineUIMgr and exposes it under the
    /// IOnlineUIServices2 interface.
    /// </summary>
    public static IOnlineUIServices2 OnlineUI { get { return s_bag.Value.OnlineUIMgrProvider.Value; } }

		public static EventListener EventListener { get { return s_bag.Value.EventListenerProvider.Value; } }

		public static IEnumerable<TaskConfig.ITaskConfigEditorExtensionFactory> TaskConfigEditorExtensionFactories { get { return s_bag.Value.TaskConfigEditorExtensionFactoriesProvider.Value; } }

		public static ILMServiceProvider3 LMServiceProvider { get { return s_bag.Value.LMServiceProviderProvider.Value; } }
  }
}
