/*
 * Exposes the host services that the online manager needs as static members, and every member
 * reads them through the one DependencyBag held in s_bag. Properties hand out a provider's Value,
 * while the Create and TryCreate methods ask a provider to create something on each call. Callers
 * never see the bag itself, only these members.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Online.OnlineManager;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.LanguageModelUtilities;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// The host services this part uses. The bag is built on first access, so injection runs only
	/// when a service is first needed.
	/// </summary>
	internal static class APEnvironment
	{
		/// <summary>
		/// Each accessor reads s_bag.Value first, so the first call to any member here builds the
		/// bag, and every later call reuses that same bag.
		/// </summary>
		public static IBPManager BPMgr => s_bag.Value.BPMgrProvider.Value;

		public static ICompilerVersionManager7 CompilerVersionMgr => s_bag.Value.CompilerVersionMgrProvider.Value;

		/// <summary>
		/// The sequence comes straight from the provider's Create, so each call asks the provider
		/// again rather than returning a cached list.
		/// </summary>
		public static IEnumerable<ILicensedSoftwareMetricCheckableDuringDownloadProvider> CreateLicensedSoftwareMetricProviders()
			=> s_bag.Value.LicensedSoftwareMetricProvidersProvider.Create();

		public static IEnumerable<ICustomDownloadTagProvider> CreateCustomDownloadTagProviders()
			=> s_bag.Value.CustomDownloadTagProvidersProvider.Create();

		public static IDeviceRepository DeviceRepository => s_bag.Value.DeviceRepositoryProvider.Value;

		public static IDownloadInfoProvider DownloadInfoProvider => s_bag.Value.DownloadInfoProviderProvider.Value;

		public static IEngine3 Engine => s_bag.Value.EngineProvider.Value;

		public static ILMServiceProvider LMServiceProvider => s_bag.Value.LMServiceProviderProvider.Value;

		public static ILanguageModelManager LanguageModelMgr => s_bag.Value.LanguageModelMgrProvider.Value;

		public static ILanguageModelUtilities LanguageModelUtilities => s_bag.Value.LanguageModelUtilitiesProvider.Value;

		/// <summary>
		/// The engine's message service is cast, not converted, so the cast throws
		/// InvalidCastException if that service does not implement IMessageServiceWithKeys.
		/// </summary>
		public static IMessageServiceWithKeys MessageService => (IMessageServiceWithKeys)s_bag.Value.EngineProvider.Value.MessageService;

		public static IObjectManager ObjectMgr => s_bag.Value.ObjectMgrProvider.Value;

		public static IOnlineManager OnlineMgr => s_bag.Value.OnlineMgrProvider.Value;

		/// <summary>The name of the profile the program runs with; empty when none is active.</summary>
		public static string ProfileName => s_bag.Value.ActiveProfile?.ProfileName ?? string.Empty;

		public static ISecurityEncryptionService SecurityEncryptionService => s_bag.Value.SecurityEncryptionServiceProvider.Value;

		public static ITargetSettingsManager TargetSettingsMgr => s_bag.Value.TargetSettingsMgrProvider.Value;

		public static ITargetSettingsProvider TargetSettingsProvider => s_bag.Value.TargetSettingsProviderProvider.Value;

		/// <summary>Null when no dynamic module provider is installed.</summary>
		public static IDynamicModuleProvider TryCreateDynamicModuleProvider() => s_bag.Value.DynamicModuleProviderProvider.Create();

		/// <summary>Null when no online code state provider is installed.</summary>
		public static IOnlineCodeStateProvider2 TryCreateOnlineCodeStateProvider() => s_bag.Value.OnlineCodeStateProviderProvider.Create();

		/// <summary>
		/// A Lazy built from a factory uses the default thread-safe mode, so concurrent first
		/// accesses construct only one DependencyBag. If that constructor throws, the exception is
		/// cached and every later access rethrows it.
		/// </summary>
		private static readonly Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());
	}
}
