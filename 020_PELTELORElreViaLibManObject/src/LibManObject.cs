/*
 * Holds the libraries and placeholders of one library manager together with its placeholder
 * redirections and library parameter values, all three stored as serialized fields. Items are kept
 * in an array that is replaced on every Add or Remove, and each item gets this object as its
 * Owner, both on adding and after deserializing or cloning. Placeholder resolution goes through
 * the redirection dictionary, which other code reaches through PlaceholderRedirection. The
 * internal helpers look up the pool library manager or the device above through the object
 * manager, so they need MetaObject to be set.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using PELTELOR.ElreVia.Core.Components;
	using PELTELOR.ElreVia.Core.Objects;

	/// <summary>
	/// The library manager object of an application or of the project (the pool): the libraries and
	/// placeholders it uses, with the placeholder redirections.
	/// </summary>
	[TypeGuid("{8F3C2A61-0B4D-4E79-96A5-D17E2B58C034}")]
	[StorageVersion("3.3.0.0")]
	public class LibManObject : GenericObject2, ILibManObject5, IPlaceholderRedirection, IMergeableObject, ILibManObject11
	{
		/// <summary>
		/// Top-level items in the order they were added; Add and Remove never change this array in
		/// place but assign a new one.
		/// </summary>
		[DefaultSerialization("Items")]
		[StorageVersion("3.3.0.0")]
		private LibManItem[] _items = new LibManItem[0];

		/// <summary>
		/// Placeholder name to the display name it is redirected to, compared by the default
		/// case-sensitive string comparer.
		/// </summary>
		[DefaultSerialization("Redirections")]
		[StorageVersion("3.3.0.0")]
		private Dictionary<string, string> _redirections = new Dictionary<string, string>();

		/// <summary>
		/// Library name to a map of "List.Constant" keys and expression texts; texts are parsed
		/// only when GetParameterValues is called.
		/// </summary>
		[DefaultSerialization("ParameterValues")]
		[StorageVersion("3.3.0.0")]
		private Dictionary<string, Dictionary<string, string>> _parameterValues = new Dictionary<string, Dictionary<string, string>>();

		public LibManObject()
		{
		}

		#region IObject

		public IMetaObject MetaObject { get; set; }

		public Guid Namespace => Guid.Empty;

		public IEmbeddedObject[] EmbeddedObjects => null;

		public IUniqueIdGenerator UniqueIdGenerator => null;

		public bool CanRename => true;

		public bool CheckName(string stName)
		{
			return !string.IsNullOrWhiteSpace(stName);
		}

		public string GetPositionText(long nPosition)
		{
			// The position is taken as an item Id; the first top-level item with that Id wins, and
			// null is returned if there is none.
			ILibManItem item = _items.FirstOrDefault(i => i.Id == nPosition);
			return item?.Name;
		}

		public string GetContentString(ref long nPosition, ref int nLength, bool bWord)
		{
			return GetPositionText(nPosition);
		}

		/// <summary>
		/// Falls back to the primary project's handle when MetaObject is unset, then to -1 if there
		/// is no primary project either.
		/// </summary>
		private int ProjectHandle => MetaObject?.ProjectHandle ?? APEnvironment.Engine.Projects.PrimaryProject?.Handle ?? -1;

		public bool AcceptsParentObject(IObject parentObject)
		{
			return Common.AcceptsParentObject(ProjectHandle, parentObject);
		}

		public bool AcceptsChildObject(Type childObjectType)
		{
			return Common.AcceptsChildObject(childObjectType);
		}

		public int CheckRelationships(IObject parentObject, IObject[] childObjects)
		{
			return Common.CheckRelationships(ProjectHandle, parentObject, childObjects);
		}

		/// <summary>
		/// Deserialized data can leave the fields null, so each one is replaced by an empty
		/// instance, and the Owner back-reference, which is not among the serialized fields, is set
		/// again on every item.
		/// </summary>
		public override void AfterDeserialize()
		{
			if (_items == null)
				_items = new LibManItem[0];
			if (_redirections == null)
				_redirections = new Dictionary<string, string>();
			if (_parameterValues == null)
				_parameterValues = new Dictionary<string, Dictionary<string, string>>();
			foreach (LibManItem item in _items)
				item.Owner = this;
		}

		public override object Clone()
		{
			var clone = (LibManObject)base.Clone();
			// The clone starts without a meta object; AfterDeserialize then sets the Owner of each
			// item in the clone's array to the clone and replaces any null field.
			clone.MetaObject = null;
			clone.AfterDeserialize();
			return clone;
		}

		/// <summary>
		/// Another library manager pasted onto this one is merged into it.
		/// </summary>
		public IObjectMerger CreateMerger(IObject obj)
		{
			// Only another ILibManObject gets a merger; for any other object null is returned.
			return obj is ILibManObject ? new LibManObjectMerger() : null;
		}

		#endregion

		#region ILibManObject

		public int Count => _items.Length;

		public ILibManItem this[int nIndex] => _items[nIndex];

		public void Add(ILibManItem item)
		{
			// Only LibManItem instances are accepted because Owner must be set on them; duplicates
			// are not checked, so adding the same item twice lists it twice.
			if (!(item is LibManItem libManItem))
				throw new ArgumentException("Only items of the library manager can be added", nameof(item));
			libManItem.Owner = this;
			_items = _items.Concat(new[] { libManItem }).ToArray();
		}

		public void Remove(ILibManItem item)
		{
			// Every item with the same Id is removed; an unknown Id leaves the array as it was.
			_items = _items.Where(i => i.Id != item.Id).ToArray();
		}

		public ILibManItem[] GetAllLibraries(bool bRecursive)
		{
			// Non-recursive: a copy of the top-level items, so callers cannot change the internal
			// array.
			if (!bRecursive)
				return _items.ToArray<ILibManItem>();
			var result = new List<ILibManItem>();
			// Breadth-first walk over items and their dependencies; the visited set stops
			// duplicates and cycles.
			var visited = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			var queue = new Queue<ILibManItem>(_items);
			while (queue.Count > 0)
			{
				ILibManItem item = queue.Dequeue();
				// Placeholders get a "#" prefix so a placeholder and a library of the same name
				// are both kept, and names are compared ignoring case; e.g. top-level A and B both
				// depending on C give A, B, C, with C listed once.
				string stKey = (item is IPlaceholderLibManItem ? "#" : string.Empty) + item.Name;
				if (!visited.Add(stKey))
					continue;
				result.Add(item);
				foreach (ILibManItem dependency in item.GetDependencies())
					queue.Enqueue(dependency);
			}
			return result.ToArray();
		}

		public IEnumerator<ILibManItem> GetEnumerator()
		{
			return ((IEnumerable<ILibManItem>)_items).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		#region Placeholders

		public IPlaceholderRedirection PlaceholderRedirection => this;

		public string[] GetRedirectedPlaceholderNames()
		{
			return _redirections.Keys.ToArray();
		}

		public string GetRedirectedPlaceholderResolution(string stPlaceholderName)
		{
			return _redirections.TryGetValue(stPlaceholderName, out string stResolution) ? stResolution : null;
		}

		public void SetRedirectedPlaceholderResolution(string stPlaceholderName, string stResolution)
		{
			// A null or empty resolution removes the redirection; e.g. setting "X" to "" after "X"
			// to "Lib, 1.0 (Co)" leaves GetRedirectedPlaceholderResolution("X") returning null.
			if (string.IsNullOrEmpty(stResolution))
				_redirections.Remove(stPlaceholderName);
			else
				_redirections[stPlaceholderName] = stResolution;
		}

		/// <summary>
		/// The placeholders of the pool library manager (the one at the top of the project) that this
		/// library manager of an application inherits; none for the pool itself.
		/// </summary>
		internal IEnumerable<ILibManItem> GetAllInheritedPoolPlaceholderLibraries(bool bRecursive)
		{
			// An unsaved object or one at the top of the project, such as the pool itself,
			// inherits nothing.
			if (MetaObject == null || MetaObject.ParentObjectGuid == Guid.Empty)
				return Enumerable.Empty<ILibManItem>();
			foreach (Guid objectGuid in APEnvironment.ObjectMgr.GetAllObjects(MetaObject.ProjectHandle))
			{
				IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(MetaObject.ProjectHandle, objectGuid);
				// The pool is taken to be the first top-level library manager other than this one;
				// only its placeholder items are returned, including dependencies when bRecursive
				// is set.
				if (mos.ParentObjectGuid == Guid.Empty && typeof(ILibManObject).IsAssignableFrom(mos.ObjectType) && objectGuid != MetaObject.ObjectGuid)
				{
					var pool = (ILibManObject)APEnvironment.ObjectMgr.GetObjectToRead(MetaObject.ProjectHandle, objectGuid).Object;
					return pool.GetAllLibraries(bRecursive).OfType<IPlaceholderLibManItem>().ToArray();
				}
			}
			return Enumerable.Empty<ILibManItem>();
		}

		/// <summary>
		/// The placeholders that the device above this library manager names in its target settings,
		/// as items resolving to the libraries the device gives.
		/// </summary>
		internal IEnumerable<ILibManItem> GetAllDeviceResolvedItems(ILibraryResolutionContext ctx)
		{
			if (MetaObject == null)
				return Enumerable.Empty<ILibManItem>();
			var resolution = new PlaceholderResolution();
			var targetSettings = PlaceholderResolution.GetTargetSettingsOfDevice(MetaObject.ProjectHandle, MetaObject.ObjectGuid);
			// One new placeholder item per name in the device's target settings, each resolved
			// from those settings, owned by this object and using the default resolver type.
			return resolution.GetPlaceholderNames(targetSettings)
				.Select(stName => new PlaceholderLibManItem(stName, resolution.ResolvePlaceholder(targetSettings, stName), APEnvironment.LibraryLoader.DefaultPlaceholderResolverTypeGuid) { Owner = this })
				.ToArray();
		}

		/// <summary>
		/// The libraries of this library manager and their dependencies that are not installed, for
		/// downloading them.
		/// </summary>
		public IEnumerable<PELTELOR.ElreVia.LibManEditor.ILibraryDownloadItem> GetUnavailableLibraries()
		{
			return LibManMissingLibraries.CollectUnavailableLibraries(this);
		}

		#endregion

		#region Hierarchy, items by id, parameters (ILibManObject11)

		public event LibManItemEventHandler ItemContentChanged;

		/// <summary>
		/// Searches the top-level items and, depth first, their dependencies; a library is not
		/// followed again below itself.
		/// </summary>
		public ILibManItem Find(long nId)
		{
			// Each top-level item becomes a node with no parent, and the search stops at the first
			// node, depth first, whose Id matches.
			foreach (ILibManNode node in GetLibraryHierarchyCompact())
			{
				ILibManItem found = Find(nId, (LibManNode)node);
				if (found != null)
					return found;
			}
			return null;
		}

		private static ILibManItem Find(long nId, LibManNode node)
		{
			if (node.Id == nId)
				return node.Item;
			foreach (LibManNode child in node.ChildNodes)
			{
				ILibManItem found = Find(nId, child);
				if (found != null)
					return found;
			}
			return null;
		}

		public IEnumerable<ILibManNode> GetLibraryHierarchyCompact()
		{
			return _items.Select(i => (ILibManNode)new LibManNode(i, null)).ToArray();
		}

		/// <summary>
		/// The values set for the constants of the library's parameter lists (by "List.Constant").
		/// </summary>
		public Dictionary<string, PELTELOR.ElreVia.Core.LanguageModel.IExpression> GetParameterValues(string stLibrary)
		{
			var result = new Dictionary<string, PELTELOR.ElreVia.Core.LanguageModel.IExpression>();
			// A null or unknown library gives an empty dictionary; otherwise every stored text is
			// parsed anew on each call.
			if (stLibrary != null && _parameterValues.TryGetValue(stLibrary, out Dictionary<string, string> values))
			{
				var builder = (PELTELOR.ElreVia.Core.LanguageModel.ILanguageModelBuilder4)APEnvironment.LanguageModelMgr.CreateLanguageModelBuilder();
				foreach (KeyValuePair<string, string> value in values)
					result[value.Key] = builder.ParseExpression(value.Value, false);
			}
			return result;
		}

		public IEnumerable<string> GetAllLibrariesWithParameterValues()
		{
			return _parameterValues.Keys.ToArray();
		}

		/// <summary>
		/// Sets the values of the library's parameters (expression texts by "List.Constant"); none
		/// removes them.
		/// </summary>
		public void SetParameterValues(string stLibrary, Dictionary<string, string> values)
		{
			// Null or empty values remove the library's entry; otherwise a copy is stored, so
			// later changes to the caller's dictionary do not reach this object.
			if (values == null || values.Count == 0)
				_parameterValues.Remove(stLibrary);
			else
				_parameterValues[stLibrary] = new Dictionary<string, string>(values);
		}

		internal void RaiseItemContentChanged(ILibManItem item)
		{
			// Raised for items whose content changed; without subscribers nothing happens.
			ItemContentChanged?.Invoke(this, new LibManItemEventArgs(item));
		}

		#endregion
	}
}
