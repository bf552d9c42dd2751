// Stand-in for the IDE's view of a project that its storage format gets (ELREVIA.ProjectFormat.Engine).
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;

namespace ELREVIA.ProjectFormat.Engine
{
    public interface IProjectFacadeForStorage
    {
        int Handle { get; }
        string WorkingFolder { get; }
        IMetaObjectCollection MetaObjects { get; }
        /// <summary>Where the project came from; null for a plain project file.</summary>
        IProjectSource Source { get; }
        void FinishLoad();
        void FinishLoadProject(IProgressCallback callback);
    }

    public interface IMetaObjectCollection : IEnumerable<IMetaObject>
    {
        int Count { get; }
        IMetaObject this[Guid objectGuid] { get; }
        void Add(IMetaObject metaObject, bool bLoaded);
        void Remove(Guid objectGuid);
        bool TryGet(Guid objectGuid, out IMetaObject metaObject);
    }

    public interface IProjectSource
    {
        ProjectSourceFlags Flags { get; }
        bool HasUntakenObjects { get; }
    }

    [Flags]
    public enum ProjectSourceFlags
    {
        None = 0,
        IsImport = 1,
    }

    /// <summary>The engine keeps the unsaved data folder of the primary project for recovery.</summary>
    public interface IProjectRecoveryHandler
    {
        string UnsavedDataDirectory { get; set; }
    }
}
