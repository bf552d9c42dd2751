/*
 * Hands out SFC attribute objects from the provider on a DependencyBag, which is built lazily on
 * first call, so injection runs only when an object is first requested.
 */
namespace PELTELOR.ElreVia.CompatibilityRoot
{
    using PELTELOR.ElreVia.Core.ComponentModel;
    using System;

    internal static class APEnvironment
    {
        public static ISFCObjectDummy CreateSFCAttribute()
        {
            return s_bag.Value.SFCAttributeProvider.Create();
        }

        private static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());
    }
}
