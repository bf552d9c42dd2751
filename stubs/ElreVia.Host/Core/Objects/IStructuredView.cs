// Stand-in for the IDE's structured views (PELTELOR.ElreVia.Core.Objects): a tree of the objects
// of a project (with folders) as the project tree shows it.
using System;
using System.ComponentModel;
using System.IO;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IStructuredView
    {
        Guid StructuredViewGuid { get; }
        int ProjectHandle { get; }
        ISVNode[] Nodes { get; }
        ISVNode GetNode(Guid objectGuid);
    }

    public interface IStructuredView2 : IStructuredView
    {
        /// <summary>Writes the nodes (with their subtrees when bWithChildren) as a stream of
        /// ISVObjectStreamEntry objects through the archive writer of that type guid.</summary>
        void CopyToStream(ISVNode[] nodes, Stream stream, Guid archiveWriterGuid, bool bWithChildren, StructuredViewCopyNodeEventHandler copyHandler);
        /// <summary>Adds the objects of a copy stream under parent (null: the top), as one undo step.</summary>
        void PasteFromStream(ISVNode parent, Stream stream, Guid archiveReaderGuid, StructuredViewPasteNodeEventHandler pasteHandler,
            StructuredViewPasteConflictEventHandler conflictHandler, StructuredViewPasteSkipEventHandler skipHandler);
    }

    public interface IStructuredView4 : IStructuredView2
    {
        void CopyToStream(ISVNode[] nodes, Stream stream, Guid archiveWriterGuid, Profile profile, string stProfileName, bool bWithChildren,
            StructuredViewCopyNodeEventHandler copyHandler, IArchiveReporter reporter);
    }

    public class StructuredViewCopyNodeEventArgs : EventArgs
    {
        public StructuredViewCopyNodeEventArgs(Guid objectGuid, string stName)
        {
            ObjectGuid = objectGuid;
            Name = stName;
        }

        public Guid ObjectGuid { get; }
        public string Name { get; }

        public StructuredViewCopyNodeEventArgs(ISVNode svNode) : this(svNode.ObjectGuid, svNode.Name) { SVNode = svNode; }

        /// <summary>The node copied (null when only its guid and name were given).</summary>
        public ISVNode SVNode { get; }
    }

    public class StructuredViewPasteNodeEventArgs : EventArgs
    {
        public StructuredViewPasteNodeEventArgs(Guid objectGuid, string stName, Exception exception)
        {
            ObjectGuid = objectGuid;
            Name = stName;
            Exception = exception;
        }

        public StructuredViewPasteNodeEventArgs(string stName, Guid parentObjectGuid, Guid objectGuid, IObject obj, IObjectProperty[] properties, Exception exception)
            : this(objectGuid, stName, exception)
        {
            ParentObjectGuid = parentObjectGuid;
            Object = obj;
            Properties = properties;
        }

        public Guid ObjectGuid { get; }
        public string Name { get; }
        /// <summary>Why the object could not be added; null when it was.</summary>
        public Exception Exception { get; }
        public Guid ParentObjectGuid { get; }
        public IObject Object { get; }
        public IObjectProperty[] Properties { get; }
    }

    /// <summary>Pasted objects whose names are taken under the target: set an overwrite flag per
    /// conflict, or Cancel.</summary>
    public class StructuredViewPasteConflictEventArgs : CancelEventArgs
    {
        public StructuredViewPasteConflictEventArgs(IMetaObjectStub[] conflicts)
        {
            Conflicts = conflicts;
            Overwrite = new bool[conflicts.Length];
        }

        public IMetaObjectStub[] Conflicts { get; }
        public bool[] Overwrite { get; }
        public void SetOverwriteFlag(int nIndex, bool bOverwrite) => Overwrite[nIndex] = bOverwrite;
        public bool GetOverwriteFlag(int nIndex) => Overwrite[nIndex];
    }

    public class StructuredViewPasteSkipEventArgs : EventArgs
    {
        public StructuredViewPasteSkipEventArgs(string[] objectNames) { ObjectNames = objectNames; }
        public string[] ObjectNames { get; }
    }

    public delegate void StructuredViewCopyNodeEventHandler(object sender, StructuredViewCopyNodeEventArgs e);
    public delegate void StructuredViewPasteNodeEventHandler(object sender, StructuredViewPasteNodeEventArgs e);
    public delegate void StructuredViewPasteConflictEventHandler(object sender, StructuredViewPasteConflictEventArgs e);
    public delegate void StructuredViewPasteSkipEventHandler(object sender, StructuredViewPasteSkipEventArgs e);

    /// <summary>Picks the structured view of a project by the type of its root objects.</summary>
    public interface IStructuredViewDeterminator
    {
        IStructuredView GetStructuredViewForRootObjectType(int projectHandle, Type rootObjectType);
        Guid GetStructuredViewGuidForRootObjectType(Type rootObjectType);
    }

    /// <summary>Says which structured view a root object type wants; null for no opinion.</summary>
    public interface IStructuredViewDeterminationProvider
    {
        Guid? GetStructuredViewForRootObjectType(Type rootObjectType);
    }
}
