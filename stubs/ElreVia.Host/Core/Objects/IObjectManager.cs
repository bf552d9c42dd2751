// Stand-in for the IDE's object manager interfaces (PELTELOR.ElreVia.Core.Objects). Part 022's
// ObjectManager implements them; the host has no implementation of its own.
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IObjectManager
    {
        // Projects: the engine's project list (Engine.Projects) calls these.
        void CreateProject(int nProjectHandle, string stPath);
        void LoadProject(int nProjectHandle, string stPath);
        void SaveProject(int nProjectHandle, string stPath);
        void CloseProject(int nProjectHandle);
        bool ExistsProject(int nProjectHandle);
        void FinishLoadProject(int nProjectHandle);
        string GetWorkingFolder(int nProjectHandle);
        DateTime GetLastChange(int nProjectHandle);
        void GetProfile(int nProjectHandle, out Profile profile, out string stProfileName);
        /// <summary>Saves the project encrypted with this password from now on; null turns encryption off.</summary>
        void SetEncryptionPassword(int nProjectHandle, string stPassword);
        IEnumerable<Guid> GetUnserializableTypes(int nProjectHandle, Profile profile);

        // Objects
        bool ExistsObject(int nProjectHandle, Guid objectGuid);
        Guid[] GetAllObjects(int nProjectHandle);
        IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid);
        IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid);
        IMetaObject GetObjectToModify(int nProjectHandle, Guid objectGuid);
        bool IsObjectToModify(IMetaObject metaObject);
        void SetObject(IMetaObject metaObject, bool bCommit);
        void SetObject(IMetaObject metaObject, bool bCommit, object editor);
        Guid AddObject(int nProjectHandle, Guid parentObjectGuid, Guid objectGuid, IObject obj, string stName, int nIndex);
        void RemoveObject(int nProjectHandle, Guid objectGuid);
        void RenameObject(int nProjectHandle, Guid objectGuid, string stNewName);
        void MoveObject(int nProjectHandle, Guid objectGuid, Guid newParentObjectGuid, int nNewIndex);
        string GetFullName(int nProjectHandle, Guid objectGuid);
        string GetDottedFullName(int nProjectHandle, Guid objectGuid);
        IProjectStructure GetProjectStructure(int nProjectHandle);
        IStructuredView GetStructuredView(int nProjectHandle, Guid structuredViewGuid);
        IUndoManager GetUndoManager(int nProjectHandle);

        event ObjectEventHandler ObjectAdded;
        event ObjectCancelEventHandler ObjectRemoving;
        event ObjectRemovedEventHandler ObjectRemoved;
        event ObjectRenamedEventHandler ObjectRenamed;
        event ObjectMovedEventHandler ObjectMoved;
        event ObjectEventHandler ObjectModified;
        event ProjectLoadFinishedEventHandler ProjectLoadFinished;
        /// <summary>Raised when an encrypted project is opened; the handler sets the password.</summary>
        event PromptEncryptionPasswordEventHandler PromptEncryptionPassword;
    }

    public interface IObjectManager8 : IObjectManager
    {
    }

    public interface IObjectManager20 : IObjectManager8
    {
    }
}
