namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.Collections.Generic;
	using PELTELOR.ElreVia.Core.Components;

	/// <summary>
	/// Base of the items of a <see cref="LibManObject"/>: a library referenced by display name or by
	/// placeholder, with its namespace and attributes.
	/// </summary>
	[StorageVersion("3.3.0.0")]
	public abstract class LibManItem : GenericObject2, ILibManItem5, IExtendedLibManItemAttributes5
	{
		[DefaultSerialization("Id")]
		[StorageVersion("3.3.0.0")]
		private long _nId;

		[DefaultSerialization("Namespace")]
		[StorageVersion("3.3.0.0")]
		private string _stNamespace;

		[DefaultSerialization("Attributes")]
		[StorageVersion("3.3.0.0")]
		private int _nAttributes;

		private const int ATTR_HIDE = 1, ATTR_PUBLISH = 2, ATTR_SYSTEM = 4, ATTR_LINKALL = 8, ATTR_QUALIFIED = 16, ATTR_OPTIONAL = 32;

		protected LibManItem()
		{
			_nId = Common.CreateItemId();
		}

		/// <summary>
		/// The library manager the item belongs to; null for an item not added yet.
		/// </summary>
		internal LibManObject Owner { get; set; }

		public long Id => _nId;

		public abstract string Name { get; }

		public string Namespace
		{
			get { return _stNamespace; }
			set { _stNamespace = value; }
		}

		/// <summary>
		/// The installed library the item references, or null if it is not installed.
		/// </summary>
		protected abstract IManagedLibrary GetReferencedLibrary(ILibraryResolutionContext ctx);

		public IFileReference FileReference
		{
			get
			{
				IManagedLibrary library = GetReferencedLibrary(null);
				return library == null ? null : new FileReference(APEnvironment.ManagedLibraryMgr.GetFilePath(library));
			}
		}

		public void Load()
		{
			Load(null);
		}

		/// <summary>
		/// Checks that the referenced library is installed and may be used, and opens it for the
		/// language model.
		/// </summary>
		protected virtual void Load(ILibraryResolutionContext ctx)
		{
			IManagedLibrary library = GetReferencedLibrary(ctx);
			if (library == null)
				throw new ManagedLibraryNotInstalledException(Name);
			if (APEnvironment.ManagedLibraryMgr.LibraryProfileMgr.Blacklist.Contains(library.DisplayName))
				throw new ManagedLibraryIsInBlacklistException(library.DisplayName);
			LibraryLoader.LoadLibraryProject(library);
		}

		public Exception TryLoad()
		{
			return TryLoad(null);
		}

		public Exception TryLoad(ILibraryResolutionContext ctx)
		{
			try
			{
				Load(ctx);
				return null;
			}
			catch (Exception ex)
			{
				return ex;
			}
		}

		public ILibManItem[] GetDependencies()
		{
			return GetDependencies(null);
		}

		public ILibManItem[] GetDependencies(ILibraryResolutionContext ctx)
		{
			IManagedLibrary library = GetReferencedLibrary(ctx);
			if (library == null || library.Dependencies == null)
				return new ILibManItem[0];
			var result = new List<ILibManItem>();
			foreach (string stDependency in library.Dependencies)
			{
				if (string.IsNullOrWhiteSpace(stDependency))
					continue;
				result.Add(GetDependencyItem(stDependency.Trim()));
			}
			return result.ToArray();
		}

		/// <summary>
		/// The dependency items are kept (not stored), so that each keeps its id while the item lives.
		/// </summary>
		private Dictionary<string, ManagedLibManItem> _dependencyItems;

		private ManagedLibManItem GetDependencyItem(string stDisplayName)
		{
			if (_dependencyItems == null)
				_dependencyItems = new Dictionary<string, ManagedLibManItem>(StringComparer.OrdinalIgnoreCase);
			if (!_dependencyItems.TryGetValue(stDisplayName, out ManagedLibManItem item))
			{
				_dependencyItems[stDisplayName] = item = new ManagedLibManItem(stDisplayName) { Owner = Owner };
				item.Namespace = LibraryLoader.DefaultNamespaceOf(item.ManagedLibrary, stDisplayName);
			}
			return item;
		}

		private bool GetAttribute(int nFlag) => (_nAttributes & nFlag) != 0;

		private void SetAttribute(int nFlag, bool bValue) => _nAttributes = bValue ? _nAttributes | nFlag : _nAttributes & ~nFlag;

		public bool HideWhenReferencedAsDependency { get => GetAttribute(ATTR_HIDE); set => SetAttribute(ATTR_HIDE, value); }

		public bool PublishSymbolsInContainer { get => GetAttribute(ATTR_PUBLISH); set => SetAttribute(ATTR_PUBLISH, value); }

		public bool SystemLibrary { get => GetAttribute(ATTR_SYSTEM); set => SetAttribute(ATTR_SYSTEM, value); }

		public bool LinkAllContent { get => GetAttribute(ATTR_LINKALL); set => SetAttribute(ATTR_LINKALL, value); }

		public bool QualifiedOnly { get => GetAttribute(ATTR_QUALIFIED); set => SetAttribute(ATTR_QUALIFIED, value); }

		public bool Optional { get => GetAttribute(ATTR_OPTIONAL); set => SetAttribute(ATTR_OPTIONAL, value); }

		public override object Clone()
		{
			var clone = (LibManItem)base.Clone();
			clone.Owner = null;
			return clone;
		}
	}
}
