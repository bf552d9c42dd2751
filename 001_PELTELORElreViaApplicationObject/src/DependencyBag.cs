/*
 * Holds the services that APEnvironment hands out to the assembly. The constructor asks the
 * component model to fill the attributed properties, so a bag has its providers from the moment it
 * is created. Engine, object manager and language model manager are each a single shared instance;
 * the protocols are many and optional.
 */
namespace PELTELOR.ElreVia.ApplicationObject
{
	using PELTELOR.ElreVia.Core;
	using PELTELOR.ElreVia.Core.ComponentModel;
	using PELTELOR.ElreVia.Core.LanguageModel;
	using PELTELOR.ElreVia.Core.Objects;
	using PELTELOR.ElreVia.GVLObject;

	/// <summary>
	/// A bag with services needed in the assembly.
	/// </summary>
	internal class DependencyBag : IDependencyInjectable
	{
		public DependencyBag()
		{
			// Injection runs inside the constructor, so the lazily created bag in APEnvironment is
			// filled before any property is first read.
			ComponentModel.Singleton.InjectDependencies(this, GetType());
		}

		public void InjectionComplete()
		{
		}

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IEngine> EngineProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IObjectManager> ObjectMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ILanguageModelManager> LanguageModelMgrProvider { get; private set; }

		/// <summary>
		/// Optional: with no protocol registered the provider's value can be null, and
		/// APEnvironment turns that into an empty array.
		/// </summary>
		[InjectMultipleInstances(Shared = true, Optional = true)]
		public ISharedMultipleInstancesProvider<INetVarProtocolProvider> NetVarProtocolsProvider { get; private set; }
	}
}
