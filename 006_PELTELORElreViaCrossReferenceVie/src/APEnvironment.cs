/*
 * Static access to the cross reference view's services. Each property reads the Value of a shared
 * provider held by one DependencyBag.
 */
using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LanguageModelUtilities;

namespace PELTELOR.ElreVia.CrossReferenceView
{
	/// <summary>
	/// Access to the services needed in the assembly.
	/// </summary>
	internal static class APEnvironment
	{
		/// <summary>
		/// Created on first access to any member. Lazy's default mode keeps it to one bag across
		/// threads.
		/// </summary>
		private static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());

		public static IEngine Engine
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

		public static ICrossReferenceService CrossReferenceService
		{
			get { return s_bag.Value.CrossReferenceServiceProvider.Value; }
		}

		public static IMessageStorage MessageStorage
		{
			get { return s_bag.Value.MessageStorageProvider.Value; }
		}
	}
}
