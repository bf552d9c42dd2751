namespace PELTELOR.ElreVia.ApplicationObject
{
	using System;
	using System.Collections.Generic;
	using PELTELOR.ElreVia.Core;
	using PELTELOR.ElreVia.Core.LanguageModel;
	using PELTELOR.ElreVia.Core.Objects;
	using PELTELOR.ElreVia.GVLObject;

	/// <summary>
	/// Access to the services needed in the assembly.
	/// </summary>
	internal static class APEnvironment
	{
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

		/// <summary>The network-variable protocols there are, each with its library and target limits.</summary>
		public static IEnumerable<INetVarProtocolProvider> NetVarProtocols
		{
			get { return s_bag.Value.NetVarProtocolsProvider.Value ?? new INetVarProtocolProvider[0]; }
		}
	}
}
