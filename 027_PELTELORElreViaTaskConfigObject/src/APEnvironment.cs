/*
 * Gives the task configuration code static access to host services. Each property reads the Value
 * of a provider on a DependencyBag that a Lazy builds on first use, so the first access to any
 * member triggers injection for all of them.
 */
namespace PELTELOR.ElreVia.TaskConfigObject
{
	using System;
	using PELTELOR.ElreVia.Core;
	using PELTELOR.ElreVia.Core.Components;
	using PELTELOR.ElreVia.Core.LanguageModel;
	using PELTELOR.ElreVia.Core.Messages;
	using PELTELOR.ElreVia.Core.Objects;
	using PELTELOR.ElreVia.Core.TargetSettings;
	using PELTELOR.ElreVia.DeviceObject;
	using PELTELOR.ElreVia.LanguageModelUtilities;
	using PELTELOR.ElreVia.LibManObject;
	using PELTELOR.ElreVia.ObjectManagerUtilities;

	/// <summary>
	/// Access to the services needed in the assembly; the bag is built on first use.
	/// </summary>
	internal static class APEnvironment
	{
		/// <summary>
		/// Lazy's default thread-safe mode means concurrent first accesses still build only one
		/// bag.
		/// </summary>
		private static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());

		public static IEngine Engine { get { return s_bag.Value.EngineProvider.Value; } }

		public static IObjectManager ObjectMgr { get { return s_bag.Value.ObjectMgrProvider.Value; } }

		public static IObjectManagerUtilities ObjectMgrUtilities { get { return s_bag.Value.ObjectMgrUtilitiesProvider.Value; } }

		public static ILanguageModelManager LanguageModelMgr { get { return s_bag.Value.LanguageModelMgrProvider.Value; } }

		public static ILanguageModelUtilities LanguageModelUtilities { get { return s_bag.Value.LanguageModelUtilitiesProvider.Value; } }

		public static ILMServiceProvider LMServiceProvider { get { return s_bag.Value.LMServiceProviderProvider.Value; } }

		public static ICompilerVersionManager CompilerVersionMgr { get { return s_bag.Value.CompilerVersionMgrProvider.Value; } }

		public static IDeviceManager DeviceMgrOrNull { get { return s_bag.Value.DeviceMgrProvider.Value; } }

		public static ITargetSettingsManager TargetSettingsMgr { get { return s_bag.Value.TargetSettingsMgrProvider.Value; } }

		public static ITargetSettingsProvider TargetSettingsProvider { get { return s_bag.Value.TargetSettingsProviderProvider.Value; } }

		public static IMessageStorage MessageStorage { get { return s_bag.Value.MessageStorageProvider.Value; } }

		public static IProfilerManager ProfilerMgr { get { return s_bag.Value.ProfilerMgrProvider.Value; } }

		/// <summary>
		/// True when a profiler is installed; only then is profiling code generated.
		/// </summary>
		public static bool ExistsEnableProfilingType { get { return ProfilerMgr != null; } }

		public static ILibraryLoader9 LibraryLoader { get { return s_bag.Value.LibraryLoaderProvider.Value; } }

		/// <summary>
		/// Calls Create on the provider each time instead of reading a shared Value.
		/// </summary>
		public static ILibraryPlaceholderResolution TryCreatePlaceholderResolution()
		{
			return s_bag.Value.PlaceholderResolutionProvider.Create();
		}

		public static Guid PlaceholderResolutionTypeGuid
		{
			get
			{
				ILibraryPlaceholderResolution res = TryCreatePlaceholderResolution();
				// Builds an instance only to read the Guid from its type attribute; when Create
				// gives null, the result is Guid.Empty.
				return res == null ? Guid.Empty : TypeGuidAttribute.FromObject(res).Guid;
			}
		}
	}
}
