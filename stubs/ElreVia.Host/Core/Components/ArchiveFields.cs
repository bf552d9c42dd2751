// Stand-in helper of the plain binary archive: the stored members of a type (fields and
// properties marked [DefaultSerialization], the bases' included) and the encoding of types.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PELTELOR.ElreVia.Core.Components
{
    internal static class ArchiveFields
    {
        internal sealed class Member
        {
            public string Name;
            public FieldInfo Field;
            public PropertyInfo Property;
            public Type Type => Field?.FieldType ?? Property.PropertyType;
            public object Get(object obj) => Field != null ? Field.GetValue(obj) : Property.GetValue(obj, null);
            public void Set(object obj, object value)
            {
                if (Field != null)
                    Field.SetValue(obj, value);
                else if (Property.CanWrite)
                    Property.SetValue(obj, value, null);
            }
        }

        private static readonly ConcurrentDictionary<Type, Member[]> s_members = new ConcurrentDictionary<Type, Member[]>();

        internal static Member[] Get(Type type) => s_members.GetOrAdd(type, t =>
        {
            var list = new List<Member>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type cur = t; cur != null && cur != typeof(object); cur = cur.BaseType)
            {
                foreach (FieldInfo f in cur.GetFields(flags))
                {
                    var attr = (DefaultSerializationAttribute)f.GetCustomAttributes(typeof(DefaultSerializationAttribute), true).FirstOrDefault();
                    if (attr != null && list.All(m => m.Name != attr.Name))
                        list.Add(new Member { Name = attr.Name, Field = f });
                }
                foreach (PropertyInfo p in cur.GetProperties(flags))
                {
                    var attr = (DefaultSerializationAttribute)p.GetCustomAttributes(typeof(DefaultSerializationAttribute), true).FirstOrDefault();
                    if (attr != null && p.GetIndexParameters().Length == 0 && p.CanRead && list.All(m => m.Name != attr.Name))
                        list.Add(new Member { Name = attr.Name, Property = p });
                }
            }
            return list.ToArray();
        });

        internal static Guid GetTypeGuid(Type type)
        {
            var attr = (TypeGuidAttribute)type.GetCustomAttributes(typeof(TypeGuidAttribute), false).FirstOrDefault();
            return attr?.Guid ?? Guid.Empty;
        }

        internal static string GetTypeName(Type type) => type.AssemblyQualifiedName;

        internal static Type FindType(string name)
        {
            Type type = Type.GetType(name, false);
            if (type != null)
                return type;
            string fullName = name.Split(',')[0].Trim();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = a.GetType(fullName, false);
                if (type != null)
                    return type;
            }
            throw new InvalidOperationException("Unknown stored type " + name);
        }

        internal static Type FindType(Guid typeGuid)
        {
            Type type = ComponentModel.ComponentModel.Singleton.FindType(typeGuid);
            if (type == null)
                throw new InvalidOperationException("Unknown stored type " + typeGuid.ToString("B"));
            return type;
        }
    }
}
