/*
 * Holds providers for the services this assembly uses; the component model's dependency injection
 * fills them when the bag is constructed. The shared providers give out one value through Value,
 * while APEnvironment calls Create on the single instance providers. APEnvironment reads all of
 * them through one lazily built bag.
 */
namespace PELTELOR.ElreVia.TaskEditor.Configuration
{
	using PELTELOR.ElreVia.Core;
	using PELTELOR.ElreVia.Core.ComponentModel;
	using PELTELOR.ElreVia.Core.Components;
	using PELTELOR.ElreVia.Core.LanguageModel;
	using PELTELOR.ElreVia.Core.Objects;
	using PELTELOR.ElreVia.Core.Online;
	using PELTELOR.ElreVia.InputAssistant;

	/// <summary>
	/// A bag with services needed in the assembly.
	/// </summary>
	internal class DependencyBag : IDependencyInjectable
	{
		public DependencyBag()
		{
			// Injection runs inside the constructor and uses the bag's runtime type, so the
			// providers are in place before any APEnvironment member reads them.
			ComponentModel.Singleton.InjectDependencies(this, GetType());
		}

		/// <summary>
		/// There is nothing to finish after injection, because the providers are used exactly as
		/// they were injected.
		/// </summary>
		public void InjectionComplete()
		{
		}

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IObjectManager> ObjectMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ILanguageModelManager> LanguageModelMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IEngine8> EngineProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ICompilerVersionManager> CompilerVersionMgrProvider { get; private set; }

		/// <summary>
		/// This is the only optional shared service; every other shared provider in the bag is
		/// required.
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = true)]
		public ISharedSingleInstanceProvider<IOnlineManager> OnlineMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IMessageServiceWithKeys> MessageServiceProvider { get; private set; }

		/// <summary>
		/// Optional: without an undo manager the edits are done but cannot be undone.
		/// </summary>
		[InjectSingleInstance(Optional = true)]
		public ISingleInstanceProvider<IUndoManager> UndoMgrProvider { get; private set; }

		/// <summary>
		/// These providers carry no Shared flag. APEnvironment calls Create on them instead of
		/// reading a Value.
		/// </summary>
		[InjectSingleInstance()]
		public ISingleInstanceProvider<IInputAssistantService> InputAssistantServiceProvider { get; private set; }

		[InjectSingleInstance()]
		public ISingleInstanceProvider<IPOUsInputAssistantCategory> POUsInputAssistantCategoryProvider { get; private set; }

		[InjectSingleInstance()]
		public ISingleInstanceProvider<IVariablesInputAssistantCategory> VariablesInputAssistantCategoryProvider { get; private set; }

		[InjectSingleInstance()]
		public ISingleInstanceProvider<IArchiveReader> BinaryArchiveReaderProvider { get; private set; }
	}
}
