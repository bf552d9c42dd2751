/*
 * Exposes four services through static properties, all read from one DependencyBag.
 */
using System;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Options;

namespace PELTELOR.ElreVia.IECTextEditor
{
	/// <summary>
	/// Access to the services needed in the assembly.
	/// </summary>
	internal static class APEnvironment
	{
		/// <summary>
		/// Lazy creates the bag on the first access of any property and then reuses it. By default
		/// Lazy also makes that creation thread-safe.
		/// </summary>
		private static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());

		public static ILanguageModelManager LanguageModelMgr
		{
			// Each property returns the matching provider's Value from the shared bag.
			get { return s_bag.Value.LanguageModelMgrProvider.Value; }
		}

		public static ICompilerVersionManager CompilerVersionMgr
		{
			get { return s_bag.Value.CompilerVersionMgrProvider.Value; }
		}

		public static IOptionStorage OptionStorage
		{
			get { return s_bag.Value.OptionStorageProvider.Value; }
		}

		public static IOnlineManager OnlineMgr
		{
			get { return s_bag.Value.OnlineMgrProvider.Value; }
		}
	}
}
