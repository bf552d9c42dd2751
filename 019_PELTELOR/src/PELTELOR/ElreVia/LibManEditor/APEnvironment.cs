using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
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
    /// Provider for the plugin: the services of the library manager editor, injected once into the
    /// DependencyBag on first use.
    /// </summary>
    static class APEnvironment
    {
        private static readonly Guid GUID_PLCFILTER = new Guid("{6D8E5F1A-3C2B-4E7D-9A41-0B5C2E8D7F36}");

        public static IMessageServiceWithKeys MessageService => s_bag.Value.MessageServiceProvider.Value;

        public static ISecurityManager5 SecurityMgr => s_bag.Value.SecurityMgrProvider.Value;

        public static IObjectManager ObjectMgr => s_bag.Value.ObjectMgrProvider.Value;

        public static IObjectManagerUtilities ObjectMgrUtilities => s_bag.Value.ObjectMgrUtilitiesProvider.Value;

        public static IEngine8 Engine => s_bag.Value.EngineProvider.Value;

        public static IManagedLibraryManager11 ManagedLibraryMgr => s_bag.Value.ManagedLibraryMgrProvider.Value;

        public static ITargetSettingsManager TargetSettingsMgr => s_bag.Value.TargetSettingsMgrProvider.Value;

        public static LibraryLoader LibraryLoader => s_bag.Value.LibraryLoaderProvider.Value;

        /// <summary>
        /// The registered filters of the add-library dialog; may be empty.
        /// </summary>
        public static IEnumerable<ILibraryFilterProvider> LibraryFilterProviders => s_bag.Value.LibraryFilterProvidersProvider.Value;

        /// <summary>
        /// The filter of the device catalogue for PLCs, or null if none is registered.
        /// </summary>
        public static IDeviceCatalogueFilter TryCreatePLCFilter() => s_bag.Value.AnyProvider.TryCreate(GUID_PLCFILTER) as IDeviceCatalogueFilter;

        public static IDeviceRepository DeviceRepository => s_bag.Value.DeviceRepositoryProvider.Value;

        /// <summary>
        /// The main window (null without one).
        /// </summary>
        public static IWin32Window FrameForm => s_bag.Value.FrameFormProxy?.FrameForm;

        public static ILanguageModelManager LanguageModelMgr => s_bag.Value.LanguageModelMgrProvider.Value;

        public static ICompilerVersionManager CompilerVersionMgr => s_bag.Value.CompilerVersionMgrProvider.Value;

        public static ILMServiceProvider LMServiceProvider => s_bag.Value.LMServiceProviderProvider.Value;

        public static IDiffModificationsTable CreateDiffModificationsTable() => s_bag.Value.DiffModificationsTableProvider.Create();

        public static IDiffGenericViewer CreateGenericDiffView() => s_bag.Value.GenericDiffViewProvider.Create();

        public static ILibraryDownloadItem CreateLibraryDownloadItem() => s_bag.Value.LibraryDownloadItemProvider.Create();

        public static ILibraryDownloadManager LibraryDownloadManager => s_bag.Value.LibraryDownloadManagerProvider.Value;

        /// <summary>
        /// The provider of the libraries that objects require, or null if none is registered.
        /// </summary>
        public static IRequiredLibraryProvider2 RequiredLibraryProviderOrNull => s_bag.Value.RequiredLibraryProviderProvider.Value;

        private static readonly Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());
    }
}
