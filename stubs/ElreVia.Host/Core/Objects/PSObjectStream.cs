// Stand-in for the IDE's project-structure object stream, on top of the object manager's
// structured views: Read takes the entries of a structured-view copy stream; pasting writes the
// entries back into such a stream (an entry whose parent is not pasted along becomes a top entry)
// and hands it to the project's default structured view, whose paste events are passed on as
// project-structure events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Objects
{
    public class PSObjectStream : IPSObjectStream2
    {
        private static readonly Guid GUID_BINARYARCHIVEREADER = new Guid("{2f6a9c30-5b1e-4d8a-a7c2-6e0b1d3f5a12}");

        private readonly int _nProjectHandle;
        private readonly List<IPSObjectStreamEntry> _entries = new List<IPSObjectStreamEntry>();

        public PSObjectStream(int nProjectHandle) { _nProjectHandle = nProjectHandle; }

        public int EntryCount => _entries.Count;

        public IPSObjectStreamEntry GetEntry(int nIndex) => _entries[nIndex];

        public void AddEntry(IPSObjectStreamEntry entry) => _entries.Add(entry);

        /// <summary>The stand-in's copy streams name no profile.</summary>
        public void GetProfile(out Profile profile, out string stProfileName)
        {
            profile = null;
            stProfileName = null;
        }

        public void Read(Stream stream, Guid archiveReaderGuid) => Read(stream, archiveReaderGuid, false);

        public void Read(Stream stream, Guid archiveReaderGuid, bool bKeepUnknownObjects)
        {
            Type readerType = ComponentModel.ComponentModel.Singleton.FindType(archiveReaderGuid)
                ?? throw new ArgumentException("No archive reader " + archiveReaderGuid.ToString("B"));
            while (stream.Position < stream.Length)
            {
                var reader = (IArchiveReader)ComponentModel.ComponentModel.Singleton.CreateInstance(readerType);
                reader.Initialize(stream);
                if (!(reader.Load() is ISVObjectStreamEntry entry))
                    throw new InvalidDataException("The stream holds no object stream entry.");
                _entries.Add(new Entry(entry.MetaObject, entry.Object, entry.ParentSVNodeGuid, entry.Path, (entry as ISVObjectStreamEntry2)?.ChildIndex ?? -1));
            }
        }

        /// <summary>Pastes the entries under parent (null: the top of the project).</summary>
        public void Paste(IPSNode parent, EventHandler<PSPasteEventArgs> pasteHandler, EventHandler<PSPasteConflictEventArgs> conflictHandler,
            EventHandler<PSPasteSkipEventArgs> skipHandler)
        {
            if (_entries.Count == 0)
                return;
            var model = ComponentModel.ComponentModel.Singleton;
            var objectMgr = (IObjectManager)model.Resolve(typeof(IObjectManager), true, false);
            var determinator = (IStructuredViewDeterminator)model.Resolve(typeof(IStructuredViewDeterminator), true, false);
            var view = (IStructuredView2)determinator.GetStructuredViewForRootObjectType(_nProjectHandle, _entries[0].Object?.GetType());
            IProjectStructure structure = objectMgr.GetProjectStructure(_nProjectHandle);
            var pasted = new HashSet<Guid>(_entries.Select(e => e.MetaObject.ObjectGuid));
            using (var stream = new MemoryStream())
            {
                foreach (IPSObjectStreamEntry entry in _entries)
                {
                    var own = entry as Entry;
                    Guid parentGuid = own?.ParentSVNodeGuid ?? entry.MetaObject.ParentObjectGuid;
                    var writer = new BinaryArchiveWriter();
                    writer.Initialize(stream, Encoding.UTF8);
                    writer.Save(new PasteEntry(!pasted.Contains(parentGuid), entry.MetaObject, entry.Object, parentGuid, own?.Path ?? new string[0],
                        own?.ChildIndex ?? entry.MetaObject.Index));
                }
                stream.Position = 0;
                view.PasteFromStream(parent == null ? null : view.GetNode(parent.ObjectGuid), stream, GUID_BINARYARCHIVEREADER,
                    (s, e) => pasteHandler?.Invoke(this, new PSPasteEventArgs(e.Name, structure.FindNode(e.ObjectGuid, true)?.Parent, e.ObjectGuid, null, null, e.Exception)),
                    (s, e) =>
                    {
                        var args = new PSPasteConflictEventArgs(e.Conflicts.Select(c => new PSPasteConflict(c.Name, structure.FindNode(c.ObjectGuid, true), parent, Guid.Empty, null, null, null)).ToArray());
                        conflictHandler?.Invoke(this, args);
                        e.Cancel = args.Cancel;
                        for (int i = 0; i < e.Conflicts.Length; i++)
                            e.SetOverwriteFlag(i, args.GetOverwriteFlag(i));
                    },
                    (s, e) => skipHandler?.Invoke(this, new PSPasteSkipEventArgs(e.ObjectNames)));
            }
        }

        private sealed class Entry : IPSObjectStreamEntry
        {
            public Entry(IMetaObject metaObject, IObject obj, Guid parentSVNodeGuid, string[] path, int nChildIndex)
            {
                MetaObject = metaObject;
                Object = obj;
                ParentSVNodeGuid = parentSVNodeGuid;
                Path = path;
                ChildIndex = nChildIndex;
            }

            public IMetaObject MetaObject { get; }
            public IObject Object { get; }
            public Guid ParentSVNodeGuid { get; }
            public string[] Path { get; }
            public int ChildIndex { get; }
        }

        /// <summary>An entry of the structured-view copy stream that the paste writes.</summary>
        private sealed class PasteEntry : GenericObject2, ISVObjectStreamEntry2
        {
            [DefaultSerialization("IsRoot")] private bool _bIsRoot;
            [DefaultSerialization("MetaObject")] private IMetaObject _metaObject;
            [DefaultSerialization("Object")] private IObject _object;
            [DefaultSerialization("ParentSVNodeGuid")] private Guid _parentSVNodeGuid;
            [DefaultSerialization("Path")] private string[] _path;
            [DefaultSerialization("Index")] private int _nChildIndex;

            public PasteEntry()
            {
            }

            public PasteEntry(bool bIsRoot, IMetaObject metaObject, IObject obj, Guid parentSVNodeGuid, string[] path, int nChildIndex)
            {
                _bIsRoot = bIsRoot;
                _metaObject = metaObject;
                _object = obj;
                _parentSVNodeGuid = parentSVNodeGuid;
                _path = path;
                _nChildIndex = nChildIndex;
            }

            public bool IsRoot => _bIsRoot;
            public IMetaObject MetaObject => _metaObject;
            public IObject Object => _object;
            public Guid ParentSVNodeGuid => _parentSVNodeGuid;
            public string[] Path => _path;
            public int ChildIndex => _nChildIndex;
        }
    }
}
