// Stand-in for the IDE's storage attributes (PELTELOR.ElreVia.Core.Components): which fields of a
// GenericObject the archive writers store, under which name and since which storage version.
using System;

namespace PELTELOR.ElreVia.Core.Components
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public class DefaultSerializationAttribute : Attribute
    {
        public DefaultSerializationAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field | AttributeTargets.Property, Inherited = false)]
    public class StorageVersionAttribute : Attribute
    {
        public StorageVersionAttribute(string version) { Version = new Version(version); }
        public Version Version { get; }
    }

    /// <summary>The field may be missing in stored data; it keeps its default then.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public class StorageIgnorableAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public abstract class StorageDefaultValueBaseAttribute : Attribute
    {
        public abstract object DefaultValue { get; }
    }

    public class StorageDefaultValueAttribute : StorageDefaultValueBaseAttribute
    {
        private readonly object _value;
        public StorageDefaultValueAttribute(object value) { _value = value; }
        public override object DefaultValue => _value;
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public class StorageSaveAsArrayAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public class StorageSaveAsNonGenericCollectionAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public class StorageSaveAsLegacyGenericCollectionAttribute : Attribute { }
}
