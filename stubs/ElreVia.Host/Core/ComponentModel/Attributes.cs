// Stand-in for the IDE's injection attributes (PELTELOR.ElreVia.Core.ComponentModel).
using System;

namespace PELTELOR.ElreVia.Core.ComponentModel
{
    /// <summary>Base of the injection markers: Shared gives one instance per process,
    /// Optional lets the provider answer null (or nothing) where no class is registered.</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public abstract class InjectAttribute : Attribute
    {
        public bool Shared { get; set; }
        public bool Optional { get; set; }
    }

    public class InjectSingleInstanceAttribute : InjectAttribute { }

    public class InjectMultipleInstancesAttribute : InjectAttribute { }

    public class InjectAnyInstanceAttribute : InjectAttribute { }

    public class InjectFrameFormAttribute : InjectAttribute { }

    public class InjectActiveProfileAttribute : InjectAttribute { }

    public class InjectSingleTypeInformationAttribute : InjectAttribute { }
}
