/*
 * Static access to the build commands' services. Every member reads from one DependencyBag,
 * created on first use. Engine, language model, messages, libraries and objects come from shared
 * providers through their Value. Version and RTS component exporter objects come from the
 * provider's Create on each call, so callers keep what they get.
 */
using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.ProjectInfoObject;

namespace PELTELOR.ElreVia.BuildCommands
{
	/// <summary>
	/// Access to the services needed in the assembly.
	/// </summary>
	internal static class APEnvironment
	{
		/// <summary>
		/// Built on the first read of any member, not when the type loads. Lazy's default mode
		/// builds one bag even when several threads read it first at the same time.
		/// </summary>
		private static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());

		public static IEngine Engine
		{
			get { return s_bag.Value.EngineProvider.Value; }
		}

		public static ILanguageModelManager LanguageModelMgr
		{
			get { return s_bag.Value.LanguageModelMgrProvider.Value; }
		}

		public static IMessageStorage MessageStorage
		{
			get { return s_bag.Value.MessageStorageProvider.Value; }
		}

		public static IMessageServiceWithKeys MessageService
		{
			get { return s_bag.Value.MessageServiceProvider.Value; }
		}

		public static ILibraryLoader12 LibraryLoader
		{
			get { return s_bag.Value.LibraryLoaderProvider.Value; }
		}

		public static IManagedLibraryManager ManagedLibraryMgr
		{
			get { return s_bag.Value.ManagedLibraryMgrProvider.Value; }
		}

		public static IObjectManager ObjectMgr
		{
			get { return s_bag.Value.ObjectMgrProvider.Value; }
		}

		/// <summary>
		/// Read through the proxy on every access, with no cached form.
		/// </summary>
		public static IWinFormWrapper FrameForm
		{
			get { return s_bag.Value.FrameFormProxy.FrameForm; }
		}

		/// <summary>
		/// Not cached here: each call asks the provider's Create again.
		/// </summary>
		public static IVersion CreateVersionImpl()
		{
			return s_bag.Value.VersionProvider.Create();
		}

		public static IRTSComponentExporter4 CreateRTSComponentExporter()
		{
			return s_bag.Value.RTSComponentExporterProvider.Create();
		}
	}
}
