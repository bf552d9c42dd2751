/*
 * Gathers the services of the transition object assembly as injected provider properties, which
 * the component model fills when the bag is constructed. APEnvironment creates one bag lazily and
 * reads every service through it.
 */
namespace PELTELOR.ElreVia.TransitionObject
{
	using ELREVIA.WhiteParseTrees;
	using PELTELOR.ElreVia.Core;
	using PELTELOR.ElreVia.Core.Components;
	using PELTELOR.ElreVia.Core.ComponentModel;
	using PELTELOR.ElreVia.Core.LanguageModel;
	using PELTELOR.ElreVia.Core.Objects;
	using PELTELOR.ElreVia.Refactoring;

	/// <summary>
	/// A bag with services needed in the assembly.
	/// </summary>
	internal class DependencyBag : IDependencyInjectable
	{
		public DependencyBag()
		{
			// Injection runs in the constructor, so the lazily created bag is wired before its
			// first property is read.
			ComponentModel.Singleton.InjectDependencies(this, GetType());
		}

		public void InjectionComplete()
		{
		}

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IEngine3> EngineProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IObjectManager> ObjectMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ILanguageModelManager> LanguageModelMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ICompilerVersionManager> CompilerVersionMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ILMServiceProvider> LMServiceProviderProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IWhiteParserService> WhiteParserServiceProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IRefactoringService> RefactoringServiceProvider { get; private set; }

		/// <summary>
		/// Unlike the shared providers, this one creates instances on request. APEnvironment passes
		/// a type guid to TryCreate and treats a null result as no host implementation.
		/// </summary>
		[InjectAnyInstance]
		public IAnyInstanceProvider<IGenericInterfaceExtensionProvider> GenericInterfaceExtensionProviderProvider { get; private set; }
	}
}
