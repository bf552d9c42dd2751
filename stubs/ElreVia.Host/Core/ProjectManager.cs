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
        bool Primary { get; }
    }

    public interface IProjectManager
    {
        IProject PrimaryProject { get; }
        IProject[] Projects { get; }
        IProject GetProjectByHandle(int nProjectHandle);
    }

    public class ProjectManager : IProjectManager
    {
        private readonly List<IProject> _projects = new List<IProject>();

        public IProject PrimaryProject => _projects.FirstOrDefault(p => p.Primary);

        public IProject[] Projects => _projects.ToArray();

        public IProject GetProjectByHandle(int nProjectHandle) => _projects.FirstOrDefault(p => p.Handle == nProjectHandle);

        public void Add(IProject project) => _projects.Add(project);

        public void Remove(IProject project) => _projects.Remove(project);
    }
}
