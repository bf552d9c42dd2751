/*
 * Has the component model's singleton inject dependencies into the bag inside its constructor,
 * using its runtime type, so SFCAttributeProvider is filled by the time a new bag is returned.
 */
namespace PELTELOR.ElreVia.CompatibilityRoot
{
    using PELTELOR.ElreVia.Core.ComponentModel;

    internal class DependencyBag : IDependencyInjectable
    {
        public DependencyBag()
        {
            ComponentModel.Singleton.InjectDependencies(this, GetType());
        }

        public void InjectionComplete()
        {
        }

        [InjectSingleInstance]
        public ISingleInstanceProvider<ISFCObjectDummy> SFCAttributeProvider
        {
            get;
            private set;
        }
    }
}
