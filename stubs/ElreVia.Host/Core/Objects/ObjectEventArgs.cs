// Stand-in for the IDE's object events (PELTELOR.ElreVia.Core.Objects): what the object manager
// tells when objects are added, removed, renamed or moved.
using System;
using System.ComponentModel;

namespace PELTELOR.ElreVia.Core.Objects
{
    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(int nProjectHandle, Guid objectGuid)
        {
            ProjectHandle = nProjectHandle;
            ObjectGuid = objectGuid;
        }

        public int ProjectHandle { get; }
        public Guid ObjectGuid { get; }
    }

    /// <summary>Raised for an added object; ObjectAdded handlers get this.</summary>
    public class ObjectAddedEventArgs : ObjectEventArgs
    {
        public ObjectAddedEventArgs(int nProjectHandle, Guid objectGuid, IPastedObject pastedObject)
            : base(nProjectHandle, objectGuid)
        {
            PastedObject = pastedObject;
        }

        /// <summary>The pasted data when the object came by paste; else null.</summary>
        public IPastedObject PastedObject { get; }
    }

    public class ObjectRemovedEventArgs : ObjectEventArgs
    {
        public ObjectRemovedEventArgs(int nProjectHandle, Guid objectGuid, IMetaObject metaObject)
            : base(nProjectHandle, objectGuid)
        {
            MetaObject = metaObject;
        }

        /// <summary>The removed object as it was.</summary>
        public IMetaObject MetaObject { get; }
    }

    public class ObjectRenamedEventArgs : ObjectEventArgs
    {
        public ObjectRenamedEventArgs(int nProjectHandle, Guid objectGuid, string stOldName)
            : base(nProjectHandle, objectGuid)
        {
            OldName = stOldName;
        }

        public string OldName { get; }
    }

    public class ObjectMovedEventArgs : ObjectEventArgs
    {
        public ObjectMovedEventArgs(int nProjectHandle, Guid objectGuid, Guid oldParentObjectGuid)
            : base(nProjectHandle, objectGuid)
        {
            OldParentObjectGuid = oldParentObjectGuid;
        }

        public Guid OldParentObjectGuid { get; }
    }

    public class ObjectCancelEventArgs : CancelEventArgs
    {
        public ObjectCancelEventArgs(int nProjectHandle, Guid objectGuid)
        {
            ProjectHandle = nProjectHandle;
            ObjectGuid = objectGuid;
        }

        public int ProjectHandle { get; }
        public Guid ObjectGuid { get; }
    }

    public class ProjectLoadFinishedEventArgs : EventArgs
    {
        public ProjectLoadFinishedEventArgs(int nProjectHandle) { ProjectHandle = nProjectHandle; }
        public int ProjectHandle { get; }
    }

    /// <summary>Asks for the password of an encrypted project; leave Password null to cancel.</summary>
    public class PromptEncryptionPasswordEventArgs : EventArgs
    {
        public PromptEncryptionPasswordEventArgs(string stStreamName) { StreamName = stStreamName; }
        public string StreamName { get; }
        public string Password { get; set; }
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);
    public delegate void ObjectRemovedEventHandler(object sender, ObjectRemovedEventArgs e);
    public delegate void ObjectRenamedEventHandler(object sender, ObjectRenamedEventArgs e);
    public delegate void ObjectMovedEventHandler(object sender, ObjectMovedEventArgs e);
    public delegate void ObjectCancelEventHandler(object sender, ObjectCancelEventArgs e);
    public delegate void ProjectLoadFinishedEventHandler(object sender, ProjectLoadFinishedEventArgs e);
    public delegate void PromptEncryptionPasswordEventHandler(object sender, PromptEncryptionPasswordEventArgs e);
}
