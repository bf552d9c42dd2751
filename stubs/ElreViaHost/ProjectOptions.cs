// The project options of the host program, run in this order: --password PW, --project FILE,
// --add TYPE PARENT NAME (repeatable), --list-objects, (--run), --save. Projects are opened,
// created and saved through Engine.Projects, which hands them to the object manager (part 022).
using System;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ImplementationObject;
using PELTELOR.ElreVia.STObject;

namespace PELTELOR.ElreVia.HostProgram
{
    /// <summary>Shared helpers of the project options and the project tree.</summary>
    public static class Projects
    {
        public static IObjectManager ObjectManager => (IObjectManager)ComponentModel.Singleton.Resolve(typeof(IObjectManager), true, false);

        public static IProject Primary => Engine.Instance.Projects.PrimaryProject;

        /// <summary>The password of --password: answers the prompt of an encrypted project and
        /// encrypts the project when it is saved.</summary>
        public static string Password { get; set; }

        /// <summary>Opens the project file, or creates a new empty project there when it does not exist.</summary>
        public static IProject OpenOrCreate(string stPath)
        {
            IProject project = File.Exists(stPath)
                ? Engine.Instance.Projects.OpenProject(stPath, new[] { ProjectAttributes.Primary })
                : Engine.Instance.Projects.CreateProject(stPath, true);
            if (Password != null)
                ObjectManager.SetEncryptionPassword(project.Handle, Password);
            return project;
        }

        /// <summary>The object at a dotted path of names (Guid.Empty for the empty path, the top).</summary>
        public static Guid FindObject(int nProjectHandle, string stPath)
        {
            Guid current = Guid.Empty;
            if (string.IsNullOrEmpty(stPath))
                return current;
            IObjectManager objectManager = ObjectManager;
            foreach (string stName in stPath.Split('.'))
            {
                Guid[] children = current == Guid.Empty
                    ? objectManager.GetProjectStructure(nProjectHandle).Nodes.Select(n => n.ObjectGuid).ToArray()
                    : objectManager.GetMetaObjectStub(nProjectHandle, current).SubObjectGuids;
                Guid next = children.FirstOrDefault(g => string.Equals(objectManager.GetMetaObjectStub(nProjectHandle, g).Name, stName, StringComparison.OrdinalIgnoreCase));
                if (next == Guid.Empty)
                    throw new ArgumentException("There is no object '" + stPath + "'.");
                current = next;
            }
            return current;
        }

        /// <summary>The object factory named TYPE (its class, name, base name or object type), or null.</summary>
        public static IObjectFactory FindFactory(string stType)
        {
            foreach (Type type in ComponentModel.Singleton.FindImplementations(typeof(IObjectFactory)))
            {
                IObjectFactory factory;
                try { factory = (IObjectFactory)ComponentModel.Singleton.CreateInstance(type); }
                catch (Exception) { continue; }
                string[] names = { type.Name, type.FullName, Safe(() => factory.Name), Safe(() => factory.ObjectBaseName),
                    Safe(() => factory.ObjectType?.Name), Safe(() => factory.ObjectType?.FullName) };
                if (names.Any(n => string.Equals(n, stType, StringComparison.OrdinalIgnoreCase)))
                    return factory;
            }
            return null;
        }

        /// <summary>Adds an object of the factory or registered object type named TYPE under the
        /// object at the dotted path PARENT.</summary>
        public static Guid Add(int nProjectHandle, string stType, string stParent, string stName)
        {
            IObjectManager objectManager = ObjectManager;
            Guid parentGuid = FindObject(nProjectHandle, stParent);
            IObject parent = parentGuid == Guid.Empty ? null : objectManager.GetObjectToRead(nProjectHandle, parentGuid).Object;
            IObjectFactory factory = FindFactory(stType);
            IObject obj;
            if (factory != null)
            {
                if (!factory.AcceptsParentObject(parent))
                    throw new ArgumentException("A " + stType + " cannot be added under '" + stParent + "'.");
                obj = factory.Create();
            }
            else
            {
                Type type = ComponentModel.Singleton.FindImplementations(typeof(IObject))
                    .FirstOrDefault(t => string.Equals(t.Name, stType, StringComparison.OrdinalIgnoreCase) || string.Equals(t.FullName, stType, StringComparison.OrdinalIgnoreCase))
                    ?? throw new ArgumentException("There is no object factory or object type '" + stType + "'.");
                obj = (IObject)ComponentModel.Singleton.CreateInstance(type);
                // an object that takes an implementation (an SFC transition) gets an ST one, as the IDE's editors give it
                type.GetMethod("SetImplementation", new[] { typeof(IImplementationObject) })?.Invoke(obj, new object[] { new STImplementationObjectFactory().Create() });
            }
            Guid objectGuid = objectManager.AddObject(nProjectHandle, parentGuid, NewObjectGuid(obj), obj, stName, -1);
            factory?.ObjectCreated(nProjectHandle, objectGuid);
            return objectGuid;
        }

        /// <summary>The GUID of a new object: the project information's fixed one (as in the IDE), else a new one.</summary>
        public static Guid NewObjectGuid(IObject obj)
            => obj is ProjectInfoObject.IProjectInfoObject ? ProjectInfoObject.ProjectInformationObject.ObjectGuid : Guid.NewGuid();

        /// <summary>The objects of the project as an indented tree: "name (type)".</summary>
        public static void WriteTree(int nProjectHandle, TextWriter writer)
        {
            IObjectManager objectManager = ObjectManager;
            foreach (IPSNode node in objectManager.GetProjectStructure(nProjectHandle).Nodes)
                WriteNode(objectManager, nProjectHandle, node.ObjectGuid, 0, writer);
        }

        private static void WriteNode(IObjectManager objectManager, int nProjectHandle, Guid objectGuid, int nLevel, TextWriter writer)
        {
            IMetaObjectStub stub = objectManager.GetMetaObjectStub(nProjectHandle, objectGuid);
            writer.WriteLine(new string(' ', 2 * nLevel) + stub.Name + " (" + (stub.ObjectType?.Name ?? "?") + ")");
            foreach (Guid child in stub.SubObjectGuids)
                WriteNode(objectManager, nProjectHandle, child, nLevel + 1, writer);
        }

        private static string Safe(Func<string> get)
        {
            try { return get(); }
            catch (Exception) { return null; }
        }

        /// <summary>Runs an option's work; an error becomes a message and exit code 1.</summary>
        internal static int Guarded(Action action)
        {
            try
            {
                action();
                return 0;
            }
            catch (Exception ex)
            {
                Exception inner = ex is System.Reflection.TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                Console.Error.WriteLine("Error: " + inner.Message);
                return 1;
            }
        }

        internal static IProject RequirePrimary()
            => Primary ?? throw new InvalidOperationException("No project is open (use --project FILE).");
    }

    public class PasswordOption : HostOption
    {
        public override string Name => "--password";
        public override string Help => "--password PW";
        public override int ArgumentCount => 1;
        public override int Order => 300;

        private static bool s_bSubscribed;

        public override int Run(string[] arguments) => Projects.Guarded(() =>
        {
            Projects.Password = arguments[0];
            if (!s_bSubscribed)
                Projects.ObjectManager.PromptEncryptionPassword += (sender, e) => e.Password = e.Password ?? Projects.Password;
            s_bSubscribed = true;
        });
    }

    public class ProjectOption : HostOption
    {
        public override string Name => "--project";
        public override string Help => "--project FILE";
        public override int ArgumentCount => 1;
        public override int Order => 310;

        public override int Run(string[] arguments) => Projects.Guarded(() =>
        {
            bool bExists = File.Exists(arguments[0]);
            IProject project = Projects.OpenOrCreate(arguments[0]);
            Console.WriteLine((bExists ? "Opened project " : "Created new project ") + project.Path);
        });
    }

    public class AddObjectOption : HostOption
    {
        public override string Name => "--add";
        public override string Help => "--add TYPE PARENT NAME";
        public override int ArgumentCount => 3;
        public override int Order => 320;

        public override int Run(string[] arguments) => Projects.Guarded(() =>
        {
            Projects.Add(Projects.RequirePrimary().Handle, arguments[0], arguments[1], arguments[2]);
            Console.WriteLine("Added " + arguments[0] + " " + (string.IsNullOrEmpty(arguments[1]) ? "" : arguments[1] + ".") + arguments[2]);
        });
    }

    public class ListObjectsOption : HostOption
    {
        public override string Name => "--list-objects";
        public override bool Batch => true;
        public override int Order => 330;

        public override int Run(string[] arguments) => Projects.Guarded(() => Projects.WriteTree(Projects.RequirePrimary().Handle, Console.Out));
    }

    public class SaveOption : HostOption
    {
        public override string Name => "--save";
        public override bool Batch => true;
        public override int Order => 600;

        public override int Run(string[] arguments) => Projects.Guarded(() =>
        {
            IProject project = Projects.RequirePrimary();
            project.Save();
            Console.WriteLine("Saved " + project.Path);
        });
    }
}
