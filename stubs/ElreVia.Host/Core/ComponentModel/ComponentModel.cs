// Stand-in for the IDE's component model: registers every non-abstract [TypeGuid] class of the
// host stand-in and of the parts (ElreVia.dll), and fills the [Inject...] properties of a
// dependency bag with providers that resolve on first use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.ComponentModel
{
    public class ComponentModel
    {
        private static readonly Lazy<ComponentModel> s_singleton = new Lazy<ComponentModel>(() => new ComponentModel(LoadAssemblies()));

        private readonly List<Type> _types = new List<Type>();
        private readonly Dictionary<Type, object> _shared = new Dictionary<Type, object>();
        private readonly object _lock = new object();
        private bool _systemInstancesInitialized;

        public static ComponentModel Singleton => s_singleton.Value;

        /// <summary>The frame form that [InjectFrameForm] hands out; set by the host program.</summary>
        public IWinFormWrapper FrameForm { get; set; }

        /// <summary>The active profile that [InjectActiveProfile] hands out.</summary>
        public IProfileInformation ActiveProfile { get; set; } = new ProfileInformation();

        public ComponentModel(IEnumerable<Assembly> assemblies)
        {
            foreach (Assembly assembly in assemblies)
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                _types.AddRange(types.Where(t => (t.IsClass && !t.IsAbstract || t.IsEnum) && !t.ContainsGenericParameters
                    && (t.GetCustomAttributes(typeof(TypeGuidAttribute), false).Length > 0
                        || t.GetCustomAttributes(typeof(SystemInterfaceAttribute), false).Length > 0)));
            }
        }

        /// <summary>The host stand-in and ElreVia.dll from the program's folder.</summary>
        private static IEnumerable<Assembly> LoadAssemblies()
        {
            Assembly host = typeof(ComponentModel).Assembly;
            yield return host;
            Assembly parts = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "ElreVia");
            if (parts == null)
            {
                try { parts = Assembly.Load("ElreVia"); }
                catch (IOException) { }
            }
            if (parts != null)
                yield return parts;
        }

        /// <summary>Every registered class.</summary>
        public IReadOnlyList<Type> RegisteredTypes => _types;

        public static Guid GetTypeGuid(Type type)
        {
            var attr = (TypeGuidAttribute)type.GetCustomAttributes(typeof(TypeGuidAttribute), false).FirstOrDefault();
            return attr?.Guid ?? Guid.Empty;
        }

        public Type FindType(Guid typeGuid) => _types.FirstOrDefault(t => GetTypeGuid(t) == typeGuid);

        /// <summary>The registered classes (and persisted enums) that implement the type; the parts' classes come before
        /// the stand-in's, so a part that implements a host service serves it.</summary>
        public IEnumerable<Type> FindImplementations(Type serviceType)
        {
            Assembly host = typeof(ComponentModel).Assembly;
            return _types.Where(serviceType.IsAssignableFrom).OrderBy(t => t.Assembly == host ? 1 : 0);
        }

        public object CreateInstance(Type type)
        {
            object instance = Activator.CreateInstance(type, true);
            return instance;
        }

        /// <summary>One instance per class and process.</summary>
        public object GetSharedInstance(Type type)
        {
            lock (_lock)
            {
                if (_shared.TryGetValue(type, out object instance))
                    return instance;
            }
            object created = CreateInstance(type);
            lock (_lock)
            {
                if (_shared.TryGetValue(type, out object instance))
                    return instance;
                _shared[type] = created;
                return created;
            }
        }

        public object Resolve(Type serviceType, bool shared, bool optional)
        {
            Type impl = FindImplementations(serviceType).FirstOrDefault();
            if (impl == null)
            {
                if (optional)
                    return null;
                throw new InvalidOperationException("No component implements the required interface " + serviceType.FullName);
            }
            return shared ? GetSharedInstance(impl) : CreateInstance(impl);
        }

        public IEnumerable<object> ResolveAll(Type serviceType, bool shared, bool optional)
        {
            List<Type> impls = FindImplementations(serviceType).ToList();
            if (impls.Count == 0 && !optional)
                throw new InvalidOperationException("No component implements the required interface " + serviceType.FullName);
            return impls.Select(t => shared ? GetSharedInstance(t) : CreateInstance(t)).ToList();
        }

        /// <summary>Creates the system instances (classes with [SystemInterface]) once per process, then tells
        /// each that needs it that all are available.</summary>
        public void InitializeSystemInstances()
        {
            if (_systemInstancesInitialized)
                return;
            _systemInstancesInitialized = true;
            var instances = new List<object>();
            foreach (Type type in _types.Where(t => t.GetCustomAttributes(typeof(SystemInterfaceAttribute), false).Length > 0))
                Report(type, () => instances.Add(GetSharedInstance(type)));
            foreach (ISystemInstanceRequiresInitialization instance in instances.OfType<ISystemInstanceRequiresInitialization>())
                Report(instance.GetType(), instance.OnAllSystemInstancesAvailable);
        }

        /// <summary>A system instance that fails is reported, as the IDE logs it, and the start goes on.</summary>
        private static void Report(Type type, Action action)
        {
            try { action(); }
            catch (Exception ex) { Console.Error.WriteLine("System instance " + type.FullName + ": " + (ex.InnerException ?? ex).Message); }
        }

        /// <summary>Fills the [Inject...] properties of obj (declared by type and its bases), then
        /// tells an IDependencyInjectable that injection is complete.</summary>
        public void InjectDependencies(object obj, Type type)
        {
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var attr = (InjectAttribute)property.GetCustomAttributes(typeof(InjectAttribute), true).FirstOrDefault();
                if (attr == null)
                    continue;
                object value = attr is InjectSingleTypeInformationAttribute ? TypeInformationFor(property.Name) : CreateInjectedValue(property.PropertyType, attr);
                MethodInfo setter = property.GetSetMethod(true);
                if (setter != null)
                    setter.Invoke(obj, new[] { value });
                else
                    type.GetField("<" + property.Name + ">k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(obj, value);
            }
            (obj as IDependencyInjectable)?.InjectionComplete();
        }

        private object CreateInjectedValue(Type propertyType, InjectAttribute attr)
        {
            switch (attr)
            {
                case InjectFrameFormAttribute _:
                    return new FrameFormProxy(this);
                case InjectActiveProfileAttribute _:
                    return ActiveProfile;
                case InjectSingleTypeInformationAttribute _:
                    return null;
            }
            if (!propertyType.IsGenericType)
                throw new InvalidOperationException("Cannot inject " + propertyType.FullName);
            Type definition = propertyType.GetGenericTypeDefinition();
            Type element = propertyType.GetGenericArguments()[0];
            Type provider;
            if (definition == typeof(ISingleInstanceProvider<>) || definition == typeof(ISharedSingleInstanceProvider<>))
                provider = typeof(SingleInstanceProvider<>);
            else if (definition == typeof(IMultipleInstancesProvider<>) || definition == typeof(ISharedMultipleInstancesProvider<>))
                provider = typeof(MultipleInstancesProvider<>);
            else if (definition == typeof(IAnyInstanceProvider<>))
                provider = typeof(AnyInstanceProvider<>);
            else
                throw new InvalidOperationException("Cannot inject " + propertyType.FullName);
            bool shared = attr.Shared || definition == typeof(ISharedSingleInstanceProvider<>) || definition == typeof(ISharedMultipleInstancesProvider<>);
            return Activator.CreateInstance(provider.MakeGenericType(element), this, shared, attr.Optional);
        }

        /// <summary>The type information that a bag asks for by its property name ("MetaObjectTypeInfo"):
        /// the registered class implementing the interface of that name ("IMetaObject"); null if none.</summary>
        private ISpecificTypeInformation TypeInformationFor(string stPropertyName)
        {
            string stInterface = "I" + Regex.Replace(stPropertyName, "(TypeInfo|TypeInformation)$", string.Empty);
            Type impl = _types.Where(t => t.GetInterfaces().Any(i => i.Name == stInterface)).OrderBy(t => t.Assembly == typeof(ComponentModel).Assembly ? 1 : 0).FirstOrDefault();
            return impl == null ? null : new SpecificTypeInformation(impl);
        }

        private class SpecificTypeInformation : ISpecificTypeInformation
        {
            public SpecificTypeInformation(Type type) { Type = type; }
            public Type Type { get; }
            public Guid TypeGuid => GetTypeGuid(Type);
        }

        private class FrameFormProxy : IWinFormWrapperProxy
        {
            private readonly ComponentModel _model;
            public FrameFormProxy(ComponentModel model) { _model = model; }
            public IWinFormWrapper FrameForm => _model.FrameForm;
        }

        private class SingleInstanceProvider<T> : ISingleInstanceProvider<T>, ISharedSingleInstanceProvider<T>
        {
            private readonly ComponentModel _model;
            private readonly bool _shared, _optional;
            public SingleInstanceProvider(ComponentModel model, bool shared, bool optional) { _model = model; _shared = shared; _optional = optional; }
            public T Value => Create();
            public T Create() => (T)_model.Resolve(typeof(T), _shared, _optional);
            public Guid TypeGuid
            {
                get
                {
                    Type impl = _model.FindImplementations(typeof(T)).FirstOrDefault();
                    return impl == null ? Guid.Empty : GetTypeGuid(impl);
                }
            }
        }

        private class MultipleInstancesProvider<T> : IMultipleInstancesProvider<T>, ISharedMultipleInstancesProvider<T>
        {
            private readonly ComponentModel _model;
            private readonly bool _shared, _optional;
            public MultipleInstancesProvider(ComponentModel model, bool shared, bool optional) { _model = model; _shared = shared; _optional = optional; }
            public IEnumerable<T> Value => Create();
            public IEnumerable<T> Create() => _model.ResolveAll(typeof(T), _shared, _optional).Cast<T>().ToList();
        }

        private class AnyInstanceProvider<T> : IAnyInstanceProvider<T>
        {
            private readonly ComponentModel _model;
            public AnyInstanceProvider(ComponentModel model, bool shared, bool optional) { _model = model; }
            public T Create(Guid typeGuid)
            {
                T instance = TryCreate(typeGuid);
                if (instance == null)
                    throw new InvalidOperationException("No component " + typeGuid + " implements " + typeof(T).FullName);
                return instance;
            }
            public T TryCreate(Guid typeGuid)
            {
                Type type = _model.FindType(typeGuid);
                return type != null && typeof(T).IsAssignableFrom(type) ? (T)_model.CreateInstance(type) : default(T);
            }
        }
    }
}
