/*
 * Holds the service providers that the component model injects during construction; APEnvironment
 * builds one bag lazily and reads every service through it.
 */
using ELREVIA.SecurityWin;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;

namespace PELTELOR.ElreVia.SecurityManager.UI
{
	internal class DependencyBag : IDependencyInjectable
	{
		public DependencyBag()
		{
			// Fills the attributed properties before the constructor returns, so the bag is ready
			// once it exists.
			ComponentModel.Singleton.InjectDependencies(this, GetType());
		}

		public void InjectionComplete()
		{
		}

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IMessageServiceWithKeys> MessageServiceProvider { get; private set; }

		[InjectSingleInstance(Shared = true, Optional = true)]
		public ISharedSingleInstanceProvider<IPasswordPolicyUIControlFactory> PasswordPolicyUIControlFactoryProvider { get; private set; }
	}
}
