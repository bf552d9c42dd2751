// Stand-in for the IDE's project (PELTELOR.ElreVia.Core): a handle and a path in Engine.Projects;
// its objects are held, loaded and saved by the object manager (part 022).
using System;
using System.Linq;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Core
{
    public class Project : IProject2
    {
        private readonly ProjectManager _manager;
        private readonly Guid[] _attributes;

        public Project(ProjectManager manager, int nHandle, string stPath, bool bPrimary, Guid[] attributes)
        {
            _manager = manager;
            Handle = nHandle;
            Path = stPath;
            Primary = bPrimary;
            _attributes = attributes ?? new Guid[0];
        }

        /// <summary>The object manager that the component model hands out.</summary>
        internal static IObjectManager ObjectManager
            => (IObjectManager)ComponentModel.ComponentModel.Singleton.Resolve(typeof(IObjectManager), true, false);

        public int Handle { get; }

        public string Path { get; }

        /// <summary>A library project is known by its library's display name, "Title, Version (Company)"
        /// from its project information; any other project by its file name.</summary>
        public string Id => LibraryDisplayName() ?? System.IO.Path.GetFileNameWithoutExtension(Path);

        private string LibraryDisplayName()
        {
            if (!Library && !HasAttribute(ProjectAttributes.CompiledLibrary) || !ObjectManager.ExistsProject(Handle) || !ObjectManager.ExistsObject(Handle, ProjectInfoObject.ProjectInformationObject.ObjectGuid))
                return null;
            var info = ObjectManager.GetObjectToRead(Handle, ProjectInfoObject.ProjectInformationObject.ObjectGuid).Object as ProjectInfoObject.IProjectInfoObject;
            if (!(info?.GetValue("Title") is string stTitle) || info.GetValue("Version") == null)
                return null;
            return string.Format("{0}, {1} ({2})", stTitle, info.GetValue("Version"), info.GetValue("Company"));
        }

        private Guid _activeApplication;

        /// <summary>The application set active, else the first application object of the project.</summary>
        public Guid ActiveApplication
        {
            get
            {
                if (_activeApplication != Guid.Empty && ObjectManager.ExistsObject(Handle, _activeApplication))
                    return _activeApplication;
                foreach (Guid guid in ObjectManager.GetAllObjects(Handle))
                {
                    IMetaObjectStub stub = ObjectManager.GetMetaObjectStub(Handle, guid);
                    if (stub?.ObjectType != null && stub.ObjectType.GetInterfaces().Any(i => i.Name == "IApplicationObject"))
                        return guid;
                }
                return Guid.Empty;
            }
            set
            {
                bool bChanged = _activeApplication != value;
                _activeApplication = value;
                if (bChanged)
                    ActiveApplicationChanged?.Invoke(this);
            }
        }

        public bool Primary { get; }

        public bool Library => _attributes.Contains(ProjectAttributes.Library);

        public bool HasAttribute(Guid attribute) => _attributes.Contains(attribute) || (attribute == ProjectAttributes.Primary && Primary);

        private ISVNode[] _selectedSVNodes = new ISVNode[0];

        public ISVNode[] SelectedSVNodes
        {
            get => _selectedSVNodes;
            set
            {
                _selectedSVNodes = value ?? new ISVNode[0];
                SelectionChanged?.Invoke(this);
            }
        }

        public event ProjectChangedEventHandler SelectionChanged;

        public event ProjectChangedEventHandler ActiveApplicationChanged;

        public void GetProfile(out Profile profile, out string stProfileName) => ObjectManager.GetProfile(Handle, out profile, out stProfileName);

        public void Save() => ObjectManager.SaveProject(Handle, Path);

        public void Close()
        {
            try
            {
                ObjectManager.CloseProject(Handle);
            }
            finally
            {
                _manager.Remove(this);
            }
        }

        private readonly Options.OptionStorage _options = new Options.OptionStorage();

        public Options.IOptionKey GetProjectOptionsRootKey() => _options.GetRootKey(Options.OptionRoot.User);
    }
}
