using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ObjectManager
{
	/// <summary>
	/// A structured view of a project: its objects as a tree with folders, as the project tree
	/// shows it. Copy and paste go through streams of ObjectStreamEntry objects.
	/// </summary>
	internal class StructuredView : IStructuredView4
	{
		public StructuredView(ObjectManager objectMgr, int nProjectHandle, Guid structuredViewGuid)
		{
			ObjectMgr = objectMgr;
			ProjectHandle = nProjectHandle;
			StructuredViewGuid = structuredViewGuid;
		}

		internal ObjectManager ObjectMgr { get; }

		public Guid StructuredViewGuid { get; }

		public int ProjectHandle { get; }

		public ISVNode[] Nodes => GetChildren(Guid.Empty);

		public ISVNode GetNode(Guid objectGuid)
			=> ObjectMgr.ExistsObject(ProjectHandle, objectGuid) ? GetSVNode(ObjectMgr.GetMetaObjectStub(ProjectHandle, objectGuid)) : null;

		internal ISVNode[] GetChildren(Guid parentGuid)
			=> ObjectMgr.GetChildGuids(ProjectHandle, parentGuid).Select(g => (ISVNode)GetSVNode(ObjectMgr.GetMetaObjectStub(ProjectHandle, g))).ToArray();

		private readonly Dictionary<Guid, SVNode> _nodes = new Dictionary<Guid, SVNode>();

		/// <summary>
		/// One node object per object while the object keeps its name and place, so that nodes
		/// can be compared by reference as the users of a view do.
		/// </summary>
		private SVNode GetSVNode(IMetaObjectStub stub)
		{
			lock (_nodes)
			{
				if (!_nodes.TryGetValue(stub.ObjectGuid, out SVNode node) || !node.Shows(stub))
					_nodes[stub.ObjectGuid] = node = new SVNode(this, stub);
				return node;
			}
		}

		/// <summary>
		/// Called once the events of an added record are done; the view has no state of its own
		/// to update, since it reads the tree from the object manager.
		/// </summary>
		internal void HandleMultipleObjectAddition<TCallerContext>(SVMultipleAdditionData<TCallerContext> data)
		{
		}

		#region Copy

		public void CopyToStream(ISVNode[] nodes, Stream stream, Guid archiveWriterGuid, bool bWithChildren, StructuredViewCopyNodeEventHandler copyHandler)
			=> CopyToStream(nodes, stream, archiveWriterGuid, null, null, bWithChildren, copyHandler, null);

		public void CopyToStream(ISVNode[] nodes, Stream stream, Guid archiveWriterGuid, Profile profile, string stProfileName, bool bWithChildren,
			StructuredViewCopyNodeEventHandler copyHandler, IArchiveReporter reporter)
		{
			var collected = new List<ISVNode>();
			var guids = new HashSet<Guid>();
			foreach (ISVNode node in nodes)
				Collect(node, bWithChildren, collected, guids);
			var sorted = new SortedSVNodeListAdapter(collected);
			for (int i = 0; i < sorted.Count; i++)
			{
				ISVNode node = sorted[i];
				IMetaObject metaObject = ObjectMgr.GetObjectToRead(ProjectHandle, node.ObjectGuid);
				Guid parentGuid = node.Parent?.ObjectGuid ?? Guid.Empty;
				var path = new List<string>();
				for (ISVNode p = node.Parent; p != null; p = p.Parent)
					path.Insert(0, p.Name);
				var entry = new ObjectStreamEntry(!guids.Contains(parentGuid), metaObject, parentGuid, path.ToArray());
				var writer = (IArchiveWriter2)ObjectMgr.CreateArchiveComponent(archiveWriterGuid);
				writer.Initialize(stream, Encoding.UTF8);
				if (profile != null)
					writer.Save(entry, profile, reporter as IArchiveReporter2);
				else
					writer.Save(entry);
				copyHandler?.Invoke(this, new StructuredViewCopyNodeEventArgs(node));
			}
		}

		private static void Collect(ISVNode node, bool bWithChildren, List<ISVNode> collected, HashSet<Guid> guids)
		{
			if (!guids.Add(node.ObjectGuid))
				return;
			collected.Add(node);
			if (bWithChildren)
			{
				foreach (ISVNode child in node.Children)
					Collect(child, true, collected, guids);
			}
		}

		#endregion

		#region Paste

		/// <summary>
		/// Reads the entries of a copy stream and adds them under parent as one undoable step. A top
		/// entry whose name is taken under parent is a conflict: the handler may cancel, or overwrite
		/// the existing object; else the entry gets a free name.
		/// </summary>
		public void PasteFromStream(ISVNode parent, Stream stream, Guid archiveReaderGuid, StructuredViewPasteNodeEventHandler pasteHandler,
			StructuredViewPasteConflictEventHandler conflictHandler, StructuredViewPasteSkipEventHandler skipHandler)
		{
			var entries = new List<ISVObjectStreamEntry2>();
			while (stream.Position < stream.Length)
			{
				var reader = (IArchiveReader)ObjectMgr.CreateArchiveComponent(archiveReaderGuid);
				reader.Initialize(stream);
				entries.Add((ISVObjectStreamEntry2)reader.Load());
			}
			if (entries.Count == 0)
				return;

			Guid parentGuid = parent?.ObjectGuid ?? Guid.Empty;
			var siblings = ObjectMgr.GetChildGuids(ProjectHandle, parentGuid).Select(g => ObjectMgr.GetMetaObjectStub(ProjectHandle, g)).ToList();
			var names = new Dictionary<ISVObjectStreamEntry2, string>();
			foreach (ISVObjectStreamEntry2 entry in entries)
				names[entry] = entry.MetaObject.Name;
			List<ISVObjectStreamEntry2> roots = entries.Where(e => e.IsRoot).ToList();
			var conflicting = roots.Where(e => siblings.Any(s => string.Equals(s.Name, names[e], StringComparison.OrdinalIgnoreCase))).ToList();
			var toOverwrite = new List<IMetaObjectStub>();
			if (conflicting.Count > 0)
			{
				IMetaObjectStub[] existing = conflicting.Select(e => siblings.First(s => string.Equals(s.Name, names[e], StringComparison.OrdinalIgnoreCase))).ToArray();
				var args = new StructuredViewPasteConflictEventArgs(existing);
				conflictHandler?.Invoke(this, args);
				if (args.Cancel)
					return;
				for (int i = 0; i < conflicting.Count; i++)
				{
					if (args.Overwrite[i])
						toOverwrite.Add(existing[i]);
					else
						names[conflicting[i]] = FreeName(names[conflicting[i]], siblings.Select(s => s.Name).Concat(names.Values));
				}
			}

			var records = new List<SVMultipleAdditionData<object>>();
			var recordByOldGuid = new Dictionary<Guid, SVMultipleAdditionData<object>>();
			var parentNode = (SVNode)parent;
			foreach (ISVObjectStreamEntry2 entry in entries)
			{
				ISVObjectStreamEntry2 e = entry;
				SVMultipleAdditionData<object> parentRecord = null;
				if (!e.IsRoot)
					recordByOldGuid.TryGetValue(e.ParentSVNodeGuid, out parentRecord);
				SVMultipleAdditionData<object> record = null;
				record = new SVMultipleAdditionData<object>(parentRecord, e.MetaObject.ObjectGuid, names[e], e.Object.GetType(),
					() => e.Object, () => GetPastedProperties(e, record), parentRecord == null ? parentNode : null, e.IsRoot ? -1 : e.ChildIndex,
					this, null, null, true, ActionContext.Paste);
				records.Add(record);
				recordByOldGuid[e.MetaObject.ObjectGuid] = record;
			}

			IUndoManager undoManager = ObjectMgr.GetUndoManager(ProjectHandle);
			undoManager.BeginCompoundAction(string.Empty);
			try
			{
				foreach (IMetaObjectStub stub in toOverwrite)
					ObjectMgr.RemoveObject(ProjectHandle, stub.ObjectGuid);
				ObjectMgr.AddMultipleObjects(ProjectHandle, records);
			}
			finally
			{
				undoManager.EndCompoundAction();
			}

			var skipped = new List<string>();
			foreach (SVMultipleAdditionData<object> record in records)
			{
				Exception ex = record.AdditionException ?? record.EventExceptions.FirstOrDefault();
				if (record.AdditionException != null)
					skipped.Add(record.Name);
				pasteHandler?.Invoke(this, new StructuredViewPasteNodeEventArgs(record.NewGuid, record.Name, ex));
			}
			if (skipped.Count > 0)
				skipHandler?.Invoke(this, new StructuredViewPasteSkipEventArgs(skipped.ToArray()));
		}

		/// <summary>
		/// The properties of a pasted entry; a folder, or an object that goes into a folder, also
		/// gets the folder it is shown in for this view.
		/// </summary>
		private IObjectProperty[] GetPastedProperties(ISVObjectStreamEntry2 entry, SVMultipleAdditionData<object> record)
		{
			var properties = entry.MetaObject.Properties.Where(p => !(p is ISVFoldersProperty)).Select(p => (IObjectProperty)p.Clone()).ToList();
			ISVNode viewParent = record.GetSVParentNode();
			if (viewParent != null && (viewParent.IsFolder || typeof(IFolderObject).IsAssignableFrom(record.ObjectType)))
			{
				var folders = new SVFoldersProperty();
				folders.SetParentObject(StructuredViewGuid, viewParent.ObjectGuid);
				properties.Add(folders);
			}
			return properties.ToArray();
		}

		private static string FreeName(string stName, IEnumerable<string> taken)
		{
			var set = new HashSet<string>(taken, StringComparer.OrdinalIgnoreCase);
			for (int i = 1; ; i++)
			{
				string stCandidate = stName + "_" + i;
				if (!set.Contains(stCandidate))
					return stCandidate;
			}
		}

		#endregion
	}
}
