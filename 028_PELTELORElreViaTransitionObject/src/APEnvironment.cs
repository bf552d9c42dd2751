namespace PELTELOR.ElreVia.TransitionObject
{
	using System;
	using ELREVIA.WhiteParseTrees;
	using PELTELOR.ElreVia.Core;
	using PELTELOR.ElreVia.Core.Components;
	using PELTELOR.ElreVia.Core.LanguageModel;
	using PELTELOR.ElreVia.Core.Objects;
	using PELTELOR.ElreVia.Refactoring;

	/// <summary>
	/// Access to the services needed in the assembly.
	/// </summary>
	internal static class APEnvironment
	{
		/// <summary>TypeGuid of the host's implementation of the generic interface extension.</summary>
		private static readonly Guid GUID_GENERICINTERFACEEXTENSIONPROVIDERIMPL = new Guid("{33809B7C-186D-4E6A-B1C1-1954DE476E0C}");

		private static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());

		public static IEngine3 Engine
		{
			get { return s_bag.Value.EngineProvider.Value; }
		}

		public static IObjectManager ObjectMgr
		{
			get { return s_bag.Value.ObjectMgrProvider.Value; }
		}

		public static ILanguageModelManager LanguageModelMgr
		{
			get { return s_bag.Value.LanguageModelMgrProvider.Value; }
		}

		public static ICompilerVersionManager CompilerVersionMgr
		{
			get { return s_bag.Value.CompilerVersionMgrProvider.Value; }
		}

		public static ILMServiceProvider LMServiceProvider
		{
			get { return s_bag.Value.LMServiceProviderProvider.Value; }
		}

		public static IWhiteParserService WhiteParserService
		{
			get { return s_bag.Value.WhiteParserServiceProvider.Value; }
		}

		public static IRefactoringService RefactoringService
		{
			get { return s_bag.Value.RefactoringServiceProvider.Value; }
		}

		/// <summary>
		/// A new base provider of events for a transition, or null when the host has none.
		/// </summary>
		public static IGenericInterfaceExtensionProvider TryCreateGenericInterfaceExtensionProviderImpl()
		{
			return s_bag.Value.GenericInterfaceExtensionProviderProvider.TryCreate(GUID_GENERICINTERFACEEXTENSIONPROVIDERIMPL);
		}
	}
}
