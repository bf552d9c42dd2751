namespace PELTELOR.ElreVia.ObjectCommands {

    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using ELREVIA.InstallerIntegration;
    using ELREVIA.InstallerIntegration.RequiredAddOns;
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Core.Messages;
    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.FdtIntegration;

    /// <summary>
    /// The host services this plug-in uses, from the component model. The optional ones are null
    /// (or empty) where the installation has none.
    /// </summary>
    internal static class APEnvironment {

        public static IEngine3 Engine => s_bag.Value.EngineProvider.Value;

        /// <summary>
        /// The main window as owner of the dialogs; null without one.
        /// </summary>
        public static IWin32Window FrameForm => s_bag.Value.FrameFormProxy?.FrameForm;

        public static IObjectManager ObjectMgr => s_bag.Value.ObjectMgrProvider.Value;

        public static IMessageServiceWithKeys MessageService => s_bag.Value.MessageServiceProvider.Value;

        public static IMessageStorage MessageStorage => s_bag.Value.MessageStorageProvider.Value;

        public static Profile Profile => s_bag.Value.ProfileInformation?.Profile ?? Profile.Current;

        public static string ProfileName => s_bag.Value.ProfileInformation?.ProfileName ?? Profile.Name;

        public static IStructuredViewDeterminator StructuredViewDeterminator => s_bag.Value.StructuredViewDeterminatorProvider.Value;

        public static IFdtIntegration3 FdtIntegrationOrNull => s_bag.Value.FdtIntegrationProvider.Value;

        public static IProfileExtensionService2 CreateProfileExtensionService() => s_bag.Value.ProfileExtensionServiceProvider.Create();

        public static IProfileExtensionDialog2 CreateProfileExtensionDialog() => s_bag.Value.ProfileExtensionDialogProvider.Create();

        public static IEnumerable<IHiddenObjectAdorner> HiddenObjectAdorners => s_bag.Value.HiddenObjectAdornersProvider.Value;

        public static IRequiredAddOnsService RequiredAddOnsServiceOrNull => s_bag.Value.RequiredAddOnsServiceProvider.Value;

        public static IEnumerable<IRequiredTypeGuidProvider> RequiredTypeGuidProviders => s_bag.Value.RequiredTypeGuidProvidersProvider.Value;

        /// <summary>
        /// The installed type of this type guid; null when none is installed.
        /// </summary>
        public static Type TryGetTypeInformation(Guid typeGuid) => Core.ComponentModel.ComponentModel.Singleton.FindType(typeGuid);

        private static readonly Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());
    }
}
