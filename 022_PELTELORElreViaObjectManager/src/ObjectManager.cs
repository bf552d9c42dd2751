/*
 * Keeps one ProjectFacade per open project handle, each with its own undo manager, V3ProjectFormat
 * and meta object collection. Public changes first check that the object exists, then wrap the
 * change in an undoable action and pass it to Do, which runs the action and only then records it
 * for undo. The internal Do… methods make the changes themselves: they update the meta objects,
 * renumber siblings through SetChildren, write every changed meta object through Persist, and then
 * raise the matching event. Objects are loaded lazily by GetLoadedMeta. Structured views are
 * cached per project and view until the project closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ObjectManager.V3ProjectFormat;
using PELTELOR.ElreVia.Utilities;
using ELREVIA.ProjectFormat.ProjectContext;

namespace PELTELOR.ElreVia.ObjectManager
{
	/// <summary>
	/// The object manager: holds the objects of the open projects, reads and writes project files
	/// through V3ProjectFormat, and makes every structural change an undoable action.
	/// </summary>
	[TypeGuid("{E2A7C3F1-5D84-4B9A-8F60-2C1D3E4F5A70}")]
	public class ObjectManager : IObjectManager20
	{
		/// <summary>
		/// The structured view that shows the folders (the default view of StructuredViewDiscriminator).
		/// </summary>
		internal static readonly Guid GUID_SVPOUS = new Guid("{21AF5390-2942-461a-BF89-951AAF6999F1}");

		/// <summary>
		/// Maps project handles to projects. A handle counts as open only while it is in this map;
		/// GetProject throws ArgumentException for any other handle.
		/// </summary>
		private readonly Dictionary<int, ProjectFacade> _projects = new Dictionary<int, ProjectFacade>();
		private LDictionary<Guid, object> _objectsToBeDeleted;

		public event ObjectEventHandler ObjectAdded;
		public event ObjectCancelEventHandler ObjectRemoving;
		public event ObjectRemovedEventHandler ObjectRemoved;
		public event ObjectRenamedEventHandler ObjectRenamed;
		public event ObjectMovedEventHandler ObjectMoved;
		public event ObjectEventHandler ObjectModified;
		public event ProjectLoadFinishedEventHandler ProjectLoadFinished;
		public event PromptEncryptionPasswordEventHandler PromptEncryptionPassword;
		public event UnserializableDataErrorEventHandler UnserializableDataError;
		public event LossOfDataWarningEventHandler LossOfDataWarning;

		#region Projects

		public void CreateProject(int nProjectHandle, string stPath)
		{
			// A new project gets an empty format and no file. ProjectLoadFinished is raised at
			// once, because there is nothing to load.
			var project = new ProjectFacade(nProjectHandle, stPath, CreateUndoManager());
			var format = new V3ProjectFormat.V3ProjectFormat(new CmpMgrProfileInformation(APEnvironment.ProfileName, APEnvironment.Profile), null, true);
			format.Initialize(project);
			format.CompressionLevel = ELREVIA.ProjectFormat.ProjectCompressionLevel.Normal;
			project.Format = format;
			project.VerificationInformation = new ProjectVerificationInformation();
			_projects[nProjectHandle] = project;
			ProjectLoadFinished?.Invoke(this, new ProjectLoadFinishedEventArgs(nProjectHandle));
		}

		/// <summary>
		/// Verifies and loads a project file. A file that is not a project, a wrong password or a
		/// cancelled prompt throws, and the project stays closed.
		/// </summary>
		public void LoadProject(int nProjectHandle, string stPath)
		{
			var project = new ProjectFacade(nProjectHandle, stPath, CreateUndoManager());
			V3ProjectFormat.V3ProjectFormat format = null;
			V3ProjectContext context = null;
			try
			{
				// The file is opened read only with shared read access, so other readers can still
				// open it while the project is loaded.
				context = new V3ProjectContext(new FileStream(stPath, FileMode.Open, FileAccess.Read, FileShare.Read), stPath,
					new CmpMgrProfileInformation(APEnvironment.ProfileName, APEnvironment.Profile));
				format = new V3ProjectFormat.V3ProjectFormat(context, null, null);
				format.Initialize(project);
				format.CompressionLevel = ELREVIA.ProjectFormat.ProjectCompressionLevel.Normal;
				project.Format = format;
				var information = new ProjectVerificationInformation();
				// Verify runs before the project is registered, so a throw here leaves _projects
				// unchanged.
				format.Verify(stPath, GetProjectAttributes(nProjectHandle), information);
				project.VerificationInformation = information;
				// The project is registered before Load, so a throw from Load or
				// OnAfterProjectLoadFinished must be undone by the catch block.
				_projects[nProjectHandle] = project;
				format.Load();
				format.OnAfterProjectLoadFinished();
			}
			catch
			{
				// Undoes the partial load: unregisters the handle, disposes the context (null when
				// the FileStream could not be opened), closes the format, deletes the working
				// folder and rethrows the original exception.
				_projects.Remove(nProjectHandle);
				context?.Dispose();
				format?.Close();
				project.DeleteWorkingFolder();
				throw;
			}
			// Raised only when the load has fully succeeded.
			ProjectLoadFinished?.Invoke(this, new ProjectLoadFinishedEventArgs(nProjectHandle));
		}

		private static Guid[] GetProjectAttributes(int nProjectHandle)
		{
			// When the engine knows no project for the handle, no attributes are passed to Verify.
			IProject project = APEnvironment.Engine.Projects.GetProjectByHandle(nProjectHandle);
			if (project == null)
				return new Guid[0];
			// Keeps those of the four attributes the engine project has; for example, a read only
			// library gives Library and ReadOnly.
			return new[] { ProjectAttributes.Primary, ProjectAttributes.Library, ProjectAttributes.CompiledLibrary, ProjectAttributes.ReadOnly }
				.Where(project.HasAttribute).ToArray();
		}

		/// <summary>
		/// Writes the project file; objects that cannot be stored are skipped with a warning.
		/// </summary>
		public void SaveProject(int nProjectHandle, string stPath)
		{
			ProjectFacade project = GetProject(nProjectHandle);
			var reporter = new SaveArchiveReporter(new LDictionary<Guid, object>());
			// The whole project is first serialized into memory, so a failing Save throws before
			// any file on disk is touched.
			using (var mem = new ChunkedMemoryStream())
			{
				// The reporter collects a warning for each object that cannot be stored, instead
				// of failing the save.
				project.Format.Save(new V3ProjectContext(mem, stPath, project.Format.ProfileInformation), reporter);
				string stFolder = Path.GetDirectoryName(Path.GetFullPath(stPath));
				Directory.CreateDirectory(stFolder);
				// Written beside the file first, so a failing save leaves the old file whole.
				string stTemp = stPath + ".saving";
				File.WriteAllBytes(stTemp, mem.ToArray());
				if (File.Exists(stPath))
					File.Delete(stPath);
				File.Move(stTemp, stPath);
			}
			// Warnings are shown only after the file has been written; an exception while writing
			// skips them.
			foreach (string stWarning in reporter.Warnings)
				APEnvironment.Engine.MessageService.Warning(stWarning);
		}

		public void CloseProject(int nProjectHandle)
		{
			// Closing an unknown handle does nothing.
			if (!_projects.TryGetValue(nProjectHandle, out ProjectFacade project))
				return;
			_projects.Remove(nProjectHandle);
			// The view cache is shared with GetStructuredView, hence the lock; the views of this
			// project are dropped so that a later project with the same handle gets new ones.
			lock (_structuredViews)
			{
				foreach ((int, Guid) key in _structuredViews.Keys.Where(k => k.Item1 == nProjectHandle).ToList())
					_structuredViews.Remove(key);
			}
			// The undo history is cleared before the format is closed and the working folder is
			// deleted, after which the handle is free for reuse.
			project.UndoManager.Clear();
			project.Format.Close();
			project.DeleteWorkingFolder();
		}

		public bool ExistsProject(int nProjectHandle) => _projects.ContainsKey(nProjectHandle);

		public void FinishLoadProject(int nProjectHandle) => GetProject(nProjectHandle).FinishLoadProject(null);

		public string GetWorkingFolder(int nProjectHandle) => GetProject(nProjectHandle).WorkingFolder;

		public DateTime GetLastChange(int nProjectHandle) => GetProject(nProjectHandle).LastChange;

		public void GetProfile(int nProjectHandle, out Profile profile, out string stProfileName)
		{
			var info = GetProject(nProjectHandle).Format.ProfileInformation;
			// Each value falls back to the environment's profile separately when the format has no
			// profile information.
			profile = info?.Profile ?? APEnvironment.Profile;
			stProfileName = info?.ProfileName ?? APEnvironment.ProfileName;
		}

		public void SetEncryptionPassword(int nProjectHandle, string stPassword)
		{
			ProjectFacade project = GetProject(nProjectHandle);
			// A null password switches encryption off; any other string, even an empty one,
			// switches it on with that password.
			if (stPassword == null)
				project.Format.DisableEncryption();
			else
				project.Format.EnableEncryption(stPassword);
		}

		/// <summary>
		/// The type guids of the objects that the profile cannot store (all objects are loaded first).
		/// </summary>
		public IEnumerable<Guid> GetUnserializableTypes(int nProjectHandle, Profile profile)
		{
			// GetLoadedMeta is called only to load each object into memory; its result is not
			// used.
			foreach (Guid objectGuid in GetAllObjects(nProjectHandle))
				GetLoadedMeta(nProjectHandle, objectGuid);
			return GetProject(nProjectHandle).Format.GetUnserializableTypes(profile);
		}

		/// <summary>
		/// What the verification of the project file found when it was opened.
		/// </summary>
		internal ProjectVerificationInformation GetVerificationInformation(int nProjectHandle)
			=> (ProjectVerificationInformation)GetProject(nProjectHandle).VerificationInformation;

		public IUndoManager GetUndoManager(int nProjectHandle) => GetProject(nProjectHandle).UndoManager;

		private static IUndoManager CreateUndoManager()
			=> (IUndoManager)Core.ComponentModel.ComponentModel.Singleton.Resolve(typeof(IUndoManager), false, false);

		/// <summary>
		/// An unknown type guid throws ArgumentException before any instance is created.
		/// </summary>
		internal object CreateArchiveComponent(Guid typeGuid)
			=> Core.ComponentModel.ComponentModel.Singleton.CreateInstance(Core.ComponentModel.ComponentModel.Singleton.FindType(typeGuid)
				?? throw new ArgumentException("No archive component " + typeGuid.ToString("B")));

		internal string RaisePromptEncryptionPassword(Stream stream, string stStreamName, string stWorkingFolder)
		{
			var args = new PromptEncryptionPasswordEventArgs(stStreamName);
			PromptEncryptionPassword?.Invoke(this, args);
			// Returns whatever password the handlers left on the event args; the stream and
			// working folder arguments are not passed on.
			return args.Password;
		}

		internal void RaiseLossOfDataWarning(LossOfDataWarningEventArgs e) => LossOfDataWarning?.Invoke(this, e);

		internal void RaiseUnserializableDataError(UnserializableDataErrorEventArgs e) => UnserializableDataError?.Invoke(this, e);

		private ProjectFacade GetProject(int nProjectHandle)
		{
			if (!_projects.TryGetValue(nProjectHandle, out ProjectFacade project))
				throw new ArgumentException("There is no project with the handle " + nProjectHandle + ".");
			return project;
		}

		#endregion

		#region Reading objects

		/// <summary>
		/// Unlike most methods here, an unknown handle gives false rather than an exception.
		/// </summary>
		public bool ExistsObject(int nProjectHandle, Guid objectGuid)
			=> _projects.TryGetValue(nProjectHandle, out ProjectFacade project) && project.MetaObjectsCollection.Contains(objectGuid);

		public Guid[] GetAllObjects(int nProjectHandle)
			=> GetProject(nProjectHandle).MetaObjectsCollection.AllMetaObjects.Select(mo => mo.ObjectGuid).ToArray();

		public IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid) => GetMeta(nProjectHandle, objectGuid);

		/// <summary>
		/// Returns the stored meta object itself, loaded if necessary, so any change made to it
		/// goes straight into the project state.
		/// </summary>
		public IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid) => GetLoadedMeta(nProjectHandle, objectGuid);

		/// <summary>
		/// A copy of the object to change; SetObject puts it back.
		/// </summary>
		public IMetaObject GetObjectToModify(int nProjectHandle, Guid objectGuid)
		{
			// The copy takes the stored fields and a clone of the object. Edits to it leave the
			// project unchanged until SetObject is called with bCommit set; with bCommit cleared
			// only the modify flag is reset.
			MetaObject stored = GetLoadedMeta(nProjectHandle, objectGuid);
			var copy = new MetaObject(nProjectHandle);
			copy.CopyPropertiesFrom(stored);
			copy.SetObject((IObject)stored.Object.Clone(), false, -1L);
			copy.IsToModify = true;
			return copy;
		}

		public bool IsObjectToModify(IMetaObject metaObject) => metaObject != null && metaObject.IsToModify;

		public string GetFullName(int nProjectHandle, Guid objectGuid) => GetDottedFullName(nProjectHandle, objectGuid);

		public string GetDottedFullName(int nProjectHandle, Guid objectGuid)
		{
			var names = new List<string>();
			// Walks from the object up to the top, putting each name in front. For example, B
			// under A under the top gives "A.B". An unknown guid, either the object's or an
			// ancestor's, throws.
			for (MetaObject mo = GetMeta(nProjectHandle, objectGuid); mo != null;
				mo = mo.ParentObjectGuid == Guid.Empty ? null : GetMeta(nProjectHandle, mo.ParentObjectGuid))
				names.Insert(0, mo.Name);
			return string.Join(".", names);
		}

		public IProjectStructure GetProjectStructure(int nProjectHandle)
		{
			// Called only to throw for an unknown handle before the structure object is built.
			GetProject(nProjectHandle);
			return new ProjectStructure(this, nProjectHandle);
		}

		public IStructuredView GetStructuredView(int nProjectHandle, Guid structuredViewGuid)
		{
			GetProject(nProjectHandle);
			lock (_structuredViews)
			{
				// Creates the view on first request and returns the same instance for every later
				// request with that handle and view guid.
				if (!_structuredViews.TryGetValue((nProjectHandle, structuredViewGuid), out StructuredView view))
					_structuredViews[(nProjectHandle, structuredViewGuid)] = view = new StructuredView(this, nProjectHandle, structuredViewGuid);
				return view;
			}
		}

		/// <summary>
		/// One view object per project and view, as the users of views compare them by reference.
		/// </summary>
		private readonly Dictionary<(int, Guid), StructuredView> _structuredViews = new Dictionary<(int, Guid), StructuredView>();

		/// <summary>
		/// The sub objects of a parent in their order; the top objects for Guid.Empty.
		/// </summary>
		internal Guid[] GetChildGuids(int nProjectHandle, Guid parentGuid)
		{
			ProjectFacade project = GetProject(nProjectHandle);
			// A parent's order is its stored sub object list, copied by SubObjectGuids. Top
			// objects have no parent to hold a list, so their order comes from sorting them by
			// Index.
			if (parentGuid != Guid.Empty)
				return GetMeta(nProjectHandle, parentGuid).SubObjectGuids;
			return project.MetaObjectsCollection.AllMetaObjects.Where(mo => mo.ParentObjectGuid == Guid.Empty)
				.OrderBy(mo => mo.Index).Select(mo => mo.ObjectGuid).ToArray();
		}

		private MetaObject GetMeta(int nProjectHandle, Guid objectGuid)
			=> GetProject(nProjectHandle).MetaObjectsCollection.Get(objectGuid) ?? throw new InvalidObjectGuidException(nProjectHandle, objectGuid);

		private MetaObject GetLoadedMeta(int nProjectHandle, Guid objectGuid)
		{
			MetaObject mo = GetMeta(nProjectHandle, objectGuid);
			if (mo.CurrentObjectReference == null)
			{
				// A failed or null load stores an UnknownObject. Because the reference is then no
				// longer null, later calls do not try to load again.
				if (!GetProject(nProjectHandle).Format.TryLoadObject(objectGuid, out IObject obj, out _) || obj == null)
					obj = new UnknownObject();
				mo.SetObject(obj, false, -1L);
			}
			return mo;
		}

		#endregion

		#region Undoable changes

		public Guid AddObject(int nProjectHandle, Guid parentObjectGuid, Guid objectGuid, IObject obj, string stName, int nIndex)
		{
			// A null object throws before any action is created or recorded.
			if (obj == null)
				throw new ArgumentNullException(nameof(obj));
			// An empty or already taken guid is replaced, so the guid returned may differ from the
			// one passed in.
			if (objectGuid == Guid.Empty || ExistsObject(nProjectHandle, objectGuid))
				objectGuid = Guid.NewGuid();
			Do(nProjectHandle, new AddObjectAction(this, nProjectHandle, new ParentInfo(parentObjectGuid), objectGuid, obj, stName, nIndex, false, null));
			return objectGuid;
		}

		public void RemoveObject(int nProjectHandle, Guid objectGuid)
		{
			// GetMeta is called only to throw for an unknown guid before an action is created;
			// MoveObject and RenameObject do the same.
			GetMeta(nProjectHandle, objectGuid);
			Do(nProjectHandle, new RemoveObjectAction(this, nProjectHandle, objectGuid, true));
		}

		public void RenameObject(int nProjectHandle, Guid objectGuid, string stNewName)
		{
			GetMeta(nProjectHandle, objectGuid);
			Do(nProjectHandle, new RenameObjectAction(this, nProjectHandle, objectGuid, stNewName));
		}

		public void MoveObject(int nProjectHandle, Guid objectGuid, Guid newParentObjectGuid, int nNewIndex)
		{
			GetMeta(nProjectHandle, objectGuid);
			Do(nProjectHandle, new MoveObjectAction(this, nProjectHandle, objectGuid, newParentObjectGuid, nNewIndex));
		}

		/// <summary>
		/// Adds the records of a paste as one undoable action; records that fail are skipped.
		/// </summary>
		internal void AddMultipleObjects<TMultipleAdditionData>(int nProjectHandle, ICollection<TMultipleAdditionData> records)
			where TMultipleAdditionData : IMultipleAdditionData
			=> Do(nProjectHandle, new AddMultipleObjectsAction<TMultipleAdditionData>(this, nProjectHandle, records));

		public void SetObject(IMetaObject metaObject, bool bCommit) => DoSetObject(metaObject, bCommit, -1, null);

		public void SetObject(IMetaObject metaObject, bool bCommit, object editor) => DoSetObject(metaObject, bCommit, -1, editor);

		/// <summary>
		/// Does the action, then puts it on the undo stack; an action that fails is dropped.
		/// </summary>
		private void Do(int nProjectHandle, IUndoableAction action)
		{
			// Fetching the undo manager first makes an unknown handle throw before the action
			// runs.
			IUndoManager undoManager = GetUndoManager(nProjectHandle);
			try
			{
				// Redo makes the change the first time. The action is recorded only if this
				// returns, and a failing action is disposed when it is disposable.
				action.Redo();
			}
			catch
			{
				(action as IDisposable)?.Dispose();
				throw;
			}
			undoManager.AddAction(action);
		}

		#endregion

		#region The changes themselves (called by the actions)

		internal void DoSetObject(IMetaObject metaObject, bool bCommit, int nUnused, object editor)
		{
			// Only MetaObject instances are accepted; any other IMetaObject throws.
			var changed = metaObject as MetaObject ?? throw new ArgumentException("Not a meta object of this object manager.");
			// Without a commit, the edits on the copy are dropped and only its modify flag is
			// reset.
			if (!bCommit)
			{
				changed.IsToModify = false;
				return;
			}
			MetaObject stored = GetMeta(changed.ProjectHandle, changed.ObjectGuid);
			// A copy from GetObjectToModify hands over its object and its properties to the stored
			// meta object, but not its name, parent or index. The stored meta object itself, from
			// GetObjectToRead, is only persisted.
			if (!ReferenceEquals(stored, changed))
			{
				stored.SetObject(changed.Object, false, -1L);
				// Properties returns an array copy, so removing while looping over it is allowed.
				// Every old property is removed so that properties the copy dropped do not
				// survive.
				foreach (IObjectProperty property in stored.Properties)
					stored.RemoveProperty(TypeGuidAttribute.FromObject(property).Guid);
				foreach (IObjectProperty property in changed.Properties)
					stored.AddProperty(property);
				changed.IsToModify = false;
			}
			Persist(changed.ProjectHandle, stored);
			ObjectModified?.Invoke(this, new ObjectEventArgs(stored.ProjectHandle, stored.ObjectGuid));
		}

		internal void DoAddObject(Utilities.AddObjectParameter parameter, IObject obj, IObjectProperty[] properties, IPastedObject pastedObject, out Guid mergeTarget, out IObject original)
		{
			// Adds the object, then builds the event args, then raises ObjectAdded, in that order,
			// so handlers already see the new object in the tree.
			Guid newGuid = DoAddObjectWithoutOnObjectAdded(parameter.ProjectHandle, parameter.ParentInfo, parameter.ObjectGuid, obj, parameter.Name, parameter.Index,
				parameter.NoChecks, properties, pastedObject, out mergeTarget, out original);
			ObjectAddedEventArgs args = DoAddObjectHandleChildAttition(parameter.ProjectHandle, parameter.Index, pastedObject, mergeTarget, newGuid, true, out int nEventIndex);
			DoAddObjectCallOnObjectAdded(args, nEventIndex);
		}

		/// <summary>
		/// Adds the object (a copy of it) under the parent the parent info names: the folder it is
		/// shown in when it names one (or a pasted SVFoldersProperty does), else its parent object;
		/// folders are parents like any object here, and all views show the one tree. Objects are never merged here. Without bNoChecks a taken guid is replaced by a new
		/// one and name and parent are checked; with it (a restore) the guid is kept.
		/// </summary>
		internal Guid DoAddObjectWithoutOnObjectAdded(int nProjectHandle, IParentInfo parentInfo, Guid expectedGuid, IObject obj, string stName, int nIndex,
			bool bNoChecks, IObjectProperty[] properties, IPastedObject pastedObject, out Guid mergeTarget, out IObject original)
		{
			// No merging happens on this path, so these outputs always stay empty and null.
			mergeTarget = Guid.Empty;
			original = null;
			if (obj == null)
				throw new ArgumentNullException(nameof(obj));
			ProjectFacade project = GetProject(nProjectHandle);
			// A null property array counts as empty.
			properties = properties ?? new IObjectProperty[0];
			Guid parentGuid = GetEffectiveParent(nProjectHandle, parentInfo, properties);
			MetaObject parent = parentGuid == Guid.Empty ? null : GetMeta(nProjectHandle, parentGuid);

			Guid objectGuid = expectedGuid;
			// An empty guid always gets a new one, even with bNoChecks. A taken guid is replaced
			// only without bNoChecks; with it, the taken guid throws.
			if (objectGuid == Guid.Empty || ExistsObject(nProjectHandle, objectGuid))
			{
				if (bNoChecks && objectGuid != Guid.Empty)
					throw new ArgumentException("The object " + objectGuid.ToString("B") + " exists already.");
				objectGuid = Guid.NewGuid();
			}
			// Guid.Empty as self skips no sibling, since the new object is not one of them yet.
			if (!bNoChecks)
				CheckNewChild(nProjectHandle, parent, obj, stName, Guid.Empty);

			// The meta object stores a clone, so later changes to the caller's instance do not
			// reach the project.
			var metaObject = new MetaObject(nProjectHandle, objectGuid, stName, parentGuid, (IObject)obj.Clone());
			// SVFoldersProperty values are not stored on the new meta object; GetEffectiveParent
			// has already read them.
			foreach (IObjectProperty property in properties.Where(p => !(p is ISVFoldersProperty)))
				metaObject.AddProperty(property);

			var siblings = new List<Guid>(GetChildGuids(nProjectHandle, parentGuid));
			// An out of range index appends. For example, with siblings [a, b], an index of -1 or
			// 5 gives [a, b, new], and 0 gives [new, a, b].
			siblings.Insert(nIndex < 0 || nIndex > siblings.Count ? siblings.Count : nIndex, objectGuid);
			// The new object is put in the collection before SetChildren, because SetChildren
			// looks up every child by guid, the new one included.
			project.MetaObjectsCollection.Add(metaObject, true);
			SetChildren(nProjectHandle, parent, siblings, objectGuid);
			return objectGuid;
		}

		private Guid GetEffectiveParent(int nProjectHandle, IParentInfo parentInfo, IObjectProperty[] properties)
		{
			// For a ParentInfo, the first non-empty folder guid is used, and an all-empty list
			// gives Guid.Empty, not the GUID_SVPOUS query. Other IParentInfo implementations are
			// asked for their GUID_SVPOUS folder.
			Guid folderGuid = (parentInfo as ParentInfo)?.FolderObjectGuids.FirstOrDefault(g => g != Guid.Empty) ?? parentInfo?.GetFolderObjectGuid(GUID_SVPOUS) ?? Guid.Empty;
			if (folderGuid == Guid.Empty)
				folderGuid = properties.OfType<ISVFoldersProperty>().SelectMany(p => p.StructuredViews.Select(p.GetParentObject)).FirstOrDefault(g => g != Guid.Empty);
			// A folder guid that names no object in the project is ignored, and the parent object
			// is used instead.
			if (folderGuid != Guid.Empty && ExistsObject(nProjectHandle, folderGuid))
				return folderGuid;
			Guid parentGuid = parentInfo?.ObjectGuid ?? Guid.Empty;
			// The parent is looked up only so that an unknown parent throws; a null parent info or
			// an empty guid means the top level.
			if (parentGuid != Guid.Empty)
				GetMeta(nProjectHandle, parentGuid);
			return parentGuid;
		}

		/// <summary>
		/// A valid name that no sibling has (case does not count), and parent and child accept each
		/// other.
		/// </summary>
		private void CheckNewChild(int nProjectHandle, MetaObject parent, IObject obj, string stName, Guid self)
		{
			// A null, empty or whitespace name, or one the object rejects, throws.
			if (string.IsNullOrWhiteSpace(stName) || !obj.CheckName(stName))
				throw new ArgumentException("The name '" + stName + "' is not valid for this object.");
			foreach (Guid sibling in GetChildGuids(nProjectHandle, parent?.ObjectGuid ?? Guid.Empty))
			{
				// Skipping self allows a rename that only changes case. For example, "Pou" can
				// become "POU" even though the comparison ignores case.
				if (sibling != self && string.Equals(GetMeta(nProjectHandle, sibling).Name, stName, StringComparison.OrdinalIgnoreCase))
					throw new ArgumentException("An object named '" + stName + "' exists already there.");
			}
			// At the top level there is no parent object, so only the child's
			// AcceptsParentObject(null) decides.
			IObject parentObject = parent == null ? null : GetLoadedMeta(nProjectHandle, parent.ObjectGuid).Object;
			if ((parentObject != null && !parentObject.AcceptsChildObject(obj.GetType())) || !obj.AcceptsParentObject(parentObject))
				throw new ArgumentException("'" + stName + "' cannot be placed there.");
		}

		/// <summary>
		/// Sets the order of a parent's sub objects (the top objects for null), renumbers them and
		/// writes what changed to the working folder.
		/// </summary>
		private void SetChildren(int nProjectHandle, MetaObject parent, IList<Guid> children, Guid changedGuid)
		{
			// Only a real parent keeps a sub object list; top objects are ordered by Index alone.
			if (parent != null)
			{
				parent.SubObjectGuidList.Clear();
				parent.SubObjectGuidList.AddRange(children);
				Persist(nProjectHandle, parent);
			}
			for (int i = 0; i < children.Count; i++)
			{
				MetaObject child = GetMeta(nProjectHandle, children[i]);
				// Only children whose index moved, plus the changed one, are written. For example,
				// inserting x between a (index 0) and b (index 1) writes x as 1 and b as 2, and
				// leaves a untouched.
				if (child.Index != i || child.ObjectGuid == changedGuid)
				{
					child.Index = i;
					Persist(nProjectHandle, child);
				}
			}
		}

		private void Persist(int nProjectHandle, MetaObject metaObject)
		{
			ProjectFacade project = GetProject(nProjectHandle);
			// The meta object is loaded before saving, because the format is handed the full meta
			// object with its object.
			project.Format.SaveMetaObject(GetLoadedMeta(nProjectHandle, metaObject.ObjectGuid), false);
			project.LastChange = DateTime.Now;
		}

		internal ObjectAddedEventArgs DoAddObjectHandleChildAttition(int nProjectHandle, int nIndex, IPastedObject pastedObject, Guid mergeTarget, Guid newGuid, bool bRaiseEvents, out int nEventIndex)
		{
			nEventIndex = 0;
			// The args name the merge target when there is one, otherwise the new object; the
			// event index is always 0.
			return new ObjectAddedEventArgs(nProjectHandle, mergeTarget != Guid.Empty ? mergeTarget : newGuid, pastedObject);
		}

		internal void DoAddObjectCallOnObjectAdded(ObjectAddedEventArgs args, int nEventIndex)
			=> ObjectAdded?.Invoke(this, args);

		/// <summary>
		/// Removes one object (its sub objects are removed before it). The first pass only asks
		/// the ObjectRemoving handlers, which may cancel; the second pass removes.
		/// </summary>
		internal void DoRemoveObject(int nRootProjectHandle, Guid rootObjectGuid, int nProjectHandle, Guid objectGuid, bool bCheckParentRelationships, bool bFirstPass)
		{
			// An unknown guid throws in both passes.
			MetaObject metaObject = GetMeta(nProjectHandle, objectGuid);
			if (bFirstPass)
			{
				var args = new ObjectCancelEventArgs(nProjectHandle, objectGuid);
				ObjectRemoving?.Invoke(this, args);
				// A cancel by any handler throws OperationCanceledException instead of returning a
				// result.
				if (args.Cancel)
					throw new OperationCanceledException("The removal of '" + metaObject.Name + "' was cancelled.");
				return;
			}
			ProjectFacade project = GetProject(nProjectHandle);
			MetaObject parent = metaObject.ParentObjectGuid == Guid.Empty ? null : GetMeta(nProjectHandle, metaObject.ParentObjectGuid);
			// The siblings are taken while the object is still in the collection, leaving out the
			// object itself.
			var siblings = GetChildGuids(nProjectHandle, metaObject.ParentObjectGuid).Where(g => g != objectGuid).ToList();
			// The object leaves the collection before SetChildren, which then renumbers only the
			// remaining siblings.
			project.MetaObjectsCollection.Remove(objectGuid);
			project.Format.Remove(objectGuid);
			SetChildren(nProjectHandle, parent, siblings, Guid.Empty);
			project.LastChange = DateTime.Now;
			// The removed meta object goes with the event, since the object can no longer be
			// looked up by guid.
			ObjectRemoved?.Invoke(this, new ObjectRemovedEventArgs(nProjectHandle, objectGuid, metaObject));
		}

		internal void DoRenameObject(int nProjectHandle, Guid objectGuid, string stNewName)
		{
			MetaObject metaObject = GetLoadedMeta(nProjectHandle, objectGuid);
			string stOldName = metaObject.Name;
			// An identical name (ordinal comparison) returns without a check, a write or an event;
			// a change of case goes on.
			if (stOldName == stNewName)
				return;
			if (!metaObject.Object.CanRename)
				throw new InvalidOperationException("'" + stOldName + "' cannot be renamed.");
			MetaObject parent = metaObject.ParentObjectGuid == Guid.Empty ? null : GetMeta(nProjectHandle, metaObject.ParentObjectGuid);
			// Passing the object's own guid keeps it from clashing with its own current name.
			CheckNewChild(nProjectHandle, parent, metaObject.Object, stNewName, objectGuid);
			metaObject.Name = stNewName;
			Persist(nProjectHandle, metaObject);
			ObjectRenamed?.Invoke(this, new ObjectRenamedEventArgs(nProjectHandle, objectGuid, stOldName));
		}

		/// <summary>
		/// Moves an object under another parent (or to another index under its own). Objects are
		/// never merged here.
		/// </summary>
		internal void DoMoveObject(int nProjectHandle, Guid objectGuid, Guid newParentObjectGuid, int nNewIndex, bool bCheckParentRelationships, bool bMerge, out Guid mergeTarget, out IObject original)
		{
			mergeTarget = Guid.Empty;
			original = null;
			MetaObject metaObject = GetLoadedMeta(nProjectHandle, objectGuid);
			// Walks from the new parent up to the top. Finding the object on the way means the
			// move would make a cycle. For example, moving A under its grandchild C meets A, so it
			// throws.
			for (Guid g = newParentObjectGuid; g != Guid.Empty; g = GetMeta(nProjectHandle, g).ParentObjectGuid)
			{
				if (g == objectGuid)
					throw new InvalidOperationException("'" + metaObject.Name + "' cannot be moved into itself.");
			}
			Guid oldParentGuid = metaObject.ParentObjectGuid;
			MetaObject oldParent = oldParentGuid == Guid.Empty ? null : GetMeta(nProjectHandle, oldParentGuid);
			MetaObject newParent = newParentObjectGuid == Guid.Empty ? null : GetMeta(nProjectHandle, newParentObjectGuid);
			// A reorder under the same parent skips the name and acceptance checks.
			if (newParentObjectGuid != oldParentGuid)
				CheckNewChild(nProjectHandle, newParent, metaObject.Object, metaObject.Name, objectGuid);

			var oldSiblings = GetChildGuids(nProjectHandle, oldParentGuid).Where(g => g != objectGuid).ToList();
			// Under the same parent both names refer to one list, so the object is removed and
			// inserted again. For example, [a, b, c] with a moved to 2 gives [b, c] and then [b,
			// c, a]; the index counts the list without the object.
			var newSiblings = newParentObjectGuid == oldParentGuid ? oldSiblings : GetChildGuids(nProjectHandle, newParentObjectGuid).ToList();
			newSiblings.Insert(nNewIndex < 0 || nNewIndex > newSiblings.Count ? newSiblings.Count : nNewIndex, objectGuid);
			// The parent guid is set before SetChildren, so Persist writes the object with its new
			// parent.
			metaObject.ParentObjectGuid = newParentObjectGuid;
			// The old parent is renumbered and written only when it really changes; otherwise the
			// single SetChildren call below covers it.
			if (newParentObjectGuid != oldParentGuid)
				SetChildren(nProjectHandle, oldParent, oldSiblings, Guid.Empty);
			SetChildren(nProjectHandle, newParent, newSiblings, objectGuid);
			ObjectMoved?.Invoke(this, new ObjectMovedEventArgs(nProjectHandle, objectGuid, oldParentGuid));
		}

		internal IParentInfo CreateParentInfo(int nProjectHandle, Guid objectGuid)
			=> new ParentInfo(GetMeta(nProjectHandle, objectGuid).ParentObjectGuid);

		/// <summary>
		/// The objects being removed by the running RemoveObjectAction (null when none).
		/// </summary>
		internal void SetObjectsToBeDeleted(LDictionary<Guid, object> objectsToBeDeleted)
			=> _objectsToBeDeleted = objectsToBeDeleted;

		#endregion
	}
}
