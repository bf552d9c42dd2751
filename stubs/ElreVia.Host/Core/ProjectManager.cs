// Stand-in for the IDE's project list (Engine.Projects). The projects themselves are opened and
// saved by the object manager (part 022).
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.Core
{
    public interface IProject
    {
        int Handle { get; }
        string Path { get; }
        /// <summary>The project's name (for a library: "name, version (company)").</summary>
        string Id { get; }
        /// <summary>The active application of the project; Guid.Empty if it has none.</summary>
        Guid ActiveApplication { get; set; }
        bool Primary { get; }
        bool HasAttribute(Guid attribute);
        /// <summary>True for a library project.</summary>
        bool Library { get; }
        /// <summary>The nodes selected in the project tree.</summary>
        Objects.ISVNode[] SelectedSVNodes { get; set; }
        /// <summary>Raised when SelectedSVNodes is set.</summary>
        event ProjectChangedEventHandler SelectionChanged;
        /// <summary>Raised when ActiveApplication is set to another application.</summary>
        event ProjectChangedEventHandler ActiveApplicationChanged;
        /// <summary>The profile the project is stored for.</summary>
        void GetProfile(out Profile profile, out string stProfileName);
        /// <summary>Writes the project to its file through the object manager.</summary>
        void Save();
        void Close();
    }

    public interface IProject2 : IProject
    {
        /// <summary>The root of the project's options.</summary>
        Options.IOptionKey GetProjectOptionsRootKey();
    }

    public interface IProjects5 : IProjectManager
    {
        /// <summary>Makes a project from a project source in memory; not supported here.</summary>
        IProject CreateProject(string stFolder, string stFileName, string stProfileName, Profile profile, Components.IProjectSource source, Guid[] attributes);
    }

    public interface IProjectManager
    {
        IProject PrimaryProject { get; }
        IProject[] Projects { get; }
        IProject GetProjectByHandle(int nProjectHandle);
        IProject GetProjectByPath(string stPath);
        /// <summary>Opens a project file through the object manager (ProjectAttributes: Primary, Library...).</summary>
        IProject OpenProject(string stPath, Guid[] attributes);
        /// <summary>Opens a project of another format through a converter; no converters exist here.</summary>
        IProject ImportProject(string stPath, string stNewPath, Guid converterGuid, Guid[] attributes);
        /// <summary>Creates a new empty project that will be saved at stPath.</summary>
        IProject CreateProject(string stPath, bool bPrimary);
        /// <summary>Raised when another project became the primary one (either may be null).</summary>
        event PrimaryProjectSwitchedEventHandler AfterPrimaryProjectSwitched;
        /// <summary>Raised with AfterPrimaryProjectSwitched.</summary>
        event PrimaryProjectSwitchedEventHandler PrimaryProjectSwitched;
    }

    public delegate void PrimaryProjectSwitchedEventHandler(IProject oldProject, IProject newProject);

    public class ProjectManager : IProjects5
    {
        private readonly List<IProject> _projects = new List<IProject>();

        public IProject PrimaryProject => _projects.FirstOrDefault(p => p.Primary);

        public IProject[] Projects => _projects.ToArray();

        public IProject GetProjectByHandle(int nProjectHandle) => _projects.FirstOrDefault(p => p.Handle == nProjectHandle);

        public IProject GetProjectByPath(string stPath)
        {
            string full = System.IO.Path.GetFullPath(stPath);
            return _projects.FirstOrDefault(p => string.Equals(System.IO.Path.GetFullPath(p.Path), full, StringComparison.Ordinal));
        }

        public IProject CreateProject(string stFolder, string stFileName, string stProfileName, Profile profile, Components.IProjectSource source, Guid[] attributes)
            => throw new NotSupportedException("Projects cannot be made from a project source here.");

        public IProject ImportProject(string stPath, string stNewPath, Guid converterGuid, Guid[] attributes)
            => throw new NotSupportedException("No project converter " + converterGuid + " is installed.");

        public IProject OpenProject(string stPath, Guid[] attributes)
        {
            attributes = attributes ?? new Guid[0];
            bool primary = attributes.Contains(ProjectAttributes.Primary) || (PrimaryProject == null && !attributes.Contains(ProjectAttributes.Library));
            var project = new Project(this, ++_lastHandle, System.IO.Path.GetFullPath(stPath), primary, attributes);
            _projects.Add(project);
            try
            {
                Project.ObjectManager.LoadProject(project.Handle, project.Path);
            }
            catch
            {
                _projects.Remove(project);
                throw;
            }
            RaisePrimarySwitched(project);
            return project;
        }

        public IProject CreateProject(string stPath, bool bPrimary)
        {
            var project = new Project(this, ++_lastHandle, System.IO.Path.GetFullPath(stPath), bPrimary, bPrimary ? new[] { ProjectAttributes.Primary } : new Guid[0]);
            _projects.Add(project);
            try
            {
                Project.ObjectManager.CreateProject(project.Handle, project.Path);
            }
            catch
            {
                _projects.Remove(project);
                throw;
            }
            RaisePrimarySwitched(project);
            return project;
        }

        private int _lastHandle;

        public void Add(IProject project) => _projects.Add(project);

        public void Remove(IProject project)
        {
            _projects.Remove(project);
            if (project.Primary)
            {
                AfterPrimaryProjectSwitched?.Invoke(project, PrimaryProject);
                PrimaryProjectSwitched?.Invoke(project, PrimaryProject);
            }
        }

        public event PrimaryProjectSwitchedEventHandler AfterPrimaryProjectSwitched;

        public event PrimaryProjectSwitchedEventHandler PrimaryProjectSwitched;

        /// <summary>Tells the listeners when the project just added is the primary one.</summary>
        private void RaisePrimarySwitched(IProject project)
        {
            if (project.Primary)
            {
                IProject old = _projects.FirstOrDefault(p => p.Primary && p != project);
                AfterPrimaryProjectSwitched?.Invoke(old, project);
                PrimaryProjectSwitched?.Invoke(old, project);
            }
        }
    }
}
