/*
 * Exposes the services this assembly uses as static members, all backed by one DependencyBag that
 * is created lazily on first access. Each property reads the single value of one of the bag's
 * shared providers. The Create methods instead call Create on the matching provider each time they
 * are called.
 */
namespace PELTELOR.ElreVia.TaskEditor.Configuration
{
	using System;
	using PELTELOR.ElreVia.Core;
	using PELTELOR.ElreVia.Core.Components;
	using PELTELOR.ElreVia.Core.LanguageModel;
	using PELTELOR.ElreVia.Core.Objects;
	using PELTELOR.ElreVia.Core.Online;
	using PELTELOR.ElreVia.InputAssistant;

	internal static class APEnvironment
	{
		/// <summary>
		/// Lazy&lt;T&gt; delays building the bag, and with it the dependency injection in its
		/// constructor, until a member is first used. The default Lazy mode makes that first
		/// creation thread-safe.
		/// </summary>
		private static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());

		public static IObjectManager ObjectMgr { get { return s_bag.Value.ObjectMgrProvider.Value; } }

		public static ILanguageModelManager LanguageModelMgr { get { return s_bag.Value.LanguageModelMgrProvider.Value; } }

		public static IEngine8 Engine { get { return s_bag.Value.EngineProvider.Value; } }

		public static ICompilerVersionManager CompilerVersionMgr { get { return s_bag.Value.CompilerVersionMgrProvider.Value; } }

		/// <summary>
		/// May be null where no online manager is registered.
		/// </summary>
		public static IOnlineManager OnlineMgr { get { return s_bag.Value.OnlineMgrProvider.Value; } }

		public static IMessageServiceWithKeys MessageService { get { return s_bag.Value.MessageServiceProvider.Value; } }

		public static IUndoManager CreateUndoMgr()
		{
			return s_bag.Value.UndoMgrProvider.Create();
		}

		public static IInputAssistantService CreateInputAssistantService()
		{
			return s_bag.Value.InputAssistantServiceProvider.Create();
		}

		public static IPOUsInputAssistantCategory CreatePOUsInputAssistantCategory()
		{
			return s_bag.Value.POUsInputAssistantCategoryProvider.Create();
		}

		public static IVariablesInputAssistantCategory CreateVariablesInputAssistantCategory()
		{
			return s_bag.Value.VariablesInputAssistantCategoryProvider.Create();
		}

		public static IArchiveReader CreateBinaryArchiveReader()
		{
			return s_bag.Value.BinaryArchiveReaderProvider.Create();
		}
	}
}
