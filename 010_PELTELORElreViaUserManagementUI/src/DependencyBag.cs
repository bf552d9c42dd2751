/*
 * Its three provider properties are filled through the component model when an instance is
 * constructed. APEnvironment creates one instance lazily and reads each service from these
 * providers.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.UserManagement;

namespace PELTELOR.ElreVia.UserManagementUI
{
	internal class DependencyBag : IDependencyInjectable
	{
		public DependencyBag()
		{
			ComponentModel.Singleton.InjectDependencies(this, GetType());
		}

		public void InjectionComplete()
		{
		}

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IEngine> EngineProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IMessageServiceWithKeys> MessageServiceProvider { get; private set; }

		/// <summary>
		/// Optional: injection still completes when no password manager exists, and
		/// APEnvironment.PasswordMgrOrNull then yields null.
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = true)]
		public ISharedSingleInstanceProvider<IPasswordManager> PasswordManagerProvider { get; private set; }
	}
}
