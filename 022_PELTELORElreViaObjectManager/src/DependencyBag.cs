/*
 * Gathers the services this assembly depends on: the shared providers of the engine, the object
 * manager and the security manager, the optional structured view determination providers, a shared
 * data storage provider, a provider for any instance and the active profile. The constructor hands
 * the new bag to the component model, which fills each attributed property. The properties have
 * private setters, so only that injection sets them.
 */
using System.Collections.Generic;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Security;

namespace PELTELOR.ElreVia.ObjectManager
{
	internal class DependencyBag : IDependencyInjectable
	{
		public DependencyBag()
		{
			// Injection runs inside the constructor, so every property is set once the bag is
			// built.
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
		public ISharedSingleInstanceProvider<ISecurityManager> SecurityMgrProvider { get; private set; }

		/// <summary>
		/// Optional means the providers need not be registered for injection to go on.
		/// </summary>
		[InjectMultipleInstances(Shared = true, Optional = true)]
		public ISharedMultipleInstancesProvider<IStructuredViewDeterminationProvider> StructuredViewDeterminationProvidersProvider { get; private set; }

		/// <summary>
		/// Unlike the providers above, this one is not marked Shared.
		/// </summary>
		[InjectSingleInstance]
		public ISingleInstanceProvider<ISharedDataStorage> SharedDataStorageProvider { get; private set; }

		[InjectAnyInstance]
		public IAnyInstanceProvider<object> AnyProvider { get; private set; }

		[InjectActiveProfile]
		public IProfileInformation ProfileInformation { get; private set; }
	}
}
