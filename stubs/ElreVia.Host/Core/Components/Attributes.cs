// Stand-in for the IDE's component attributes (PELTELOR.ElreVia.Core.Components): markers that the
// component model and the plug-in tools read.
using System;

namespace PELTELOR.ElreVia.Core.Components
{
    /// <summary>The persistent identity of a component type; the component model registers every
    /// non-abstract class that carries it.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate, Inherited = false)]
    public class TypeGuidAttribute : Attribute
    {
        public TypeGuidAttribute(string guid) { Guid = new Guid(guid); }
        public Guid Guid { get; }

        /// <summary>The attribute of the object's class; one with the empty guid when it has none.</summary>
        public static TypeGuidAttribute FromObject(object obj)
            => (TypeGuidAttribute)Attribute.GetCustomAttribute(obj.GetType(), typeof(TypeGuidAttribute), false)
               ?? new TypeGuidAttribute(System.Guid.Empty.ToString());

        /// <summary>The attribute of the type; one with the empty guid when it has none.</summary>
        public static TypeGuidAttribute FromType(Type type)
            => (TypeGuidAttribute)Attribute.GetCustomAttribute(type, typeof(TypeGuidAttribute), false)
               ?? new TypeGuidAttribute(System.Guid.Empty.ToString());
    }

    /// <summary>Names the system interface under which a system instance is created at start.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class SystemInterfaceAttribute : Attribute
    {
        public SystemInterfaceAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public class ReleasedInterfaceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public class ReleasedClassAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public class ReleasedEnumMemberAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public class ReleasedDelegateAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public class ReleasedMemberAttribute : Attribute { }

    /// <summary>A system instance that the component model initialises once all are created.</summary>
    public interface ISystemInstanceRequiresInitialization
    {
        void OnAllSystemInstancesAvailable();
    }
}
