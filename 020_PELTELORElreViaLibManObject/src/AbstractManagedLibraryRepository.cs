namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using PELTELOR.ElreVia.ProjectInfoObject;

	/// <summary>
	/// Base of the library repositories: the installed libraries of one place, in priority order in
	/// the list of the managed library manager.
	/// </summary>
	public abstract class AbstractManagedLibraryRepository : IManagedLibraryRepository3
	{
		private readonly List<ManagedLibrary> _libraries = new List<ManagedLibrary>();
		private bool _bLoaded;

		protected AbstractManagedLibraryRepository(string stName, string stRootFolder, bool bSystemRepository)
		{
			Name = stName;
			RootFolder = stRootFolder;
			IsSystemRepository = bSystemRepository;
		}

		public string Name { get; }

		public string RootFolder { get; }

		public bool IsSystemRepository { get; }

		/// <summary>
		/// Depth of nested compound operations; events are deferred while it is not zero.
		/// </summary>
		internal int CompoundOperationDepth { get; set; }

		internal List<CompoundOperationItem> DeferredEvents { get; } = new List<CompoundOperationItem>();

		/// <summary>
		/// The installed libraries, read on first use.
		/// </summary>
		internal IList<ManagedLibrary> Libraries
		{
			get
			{
				if (!_bLoaded)
				{
					_libraries.Clear();
					_libraries.AddRange(LoadLibraries());
					_bLoaded = true;
				}
				return _libraries;
			}
		}

		/// <summary>
		/// Reads the installed libraries from where the repository keeps them.
		/// </summary>
		protected abstract IEnumerable<ManagedLibrary> LoadLibraries();

		/// <summary>
		/// Forgets the libraries read, so that they are read again on next use.
		/// </summary>
		internal virtual void DeleteCache()
		{
			_bLoaded = false;
			_libraries.Clear();
		}

		/// <summary>
		/// Checks the installed libraries; corrupt library folders are reported with their path.
		/// </summary>
		internal abstract ConsistencyCheckResult CheckConsistency();

		/// <summary>
		/// Installs the library file with the given project information and dependencies.
		/// </summary>
		internal abstract ManagedLibrary Install(string stPath, IProjectInfoObject projectInfo, string[] dependencies);

		/// <summary>
		/// Removes the library and its files.
		/// </summary>
		internal abstract void Uninstall(ManagedLibrary library);

		public virtual Stream OpenLibraryProfileStream()
		{
			return null;
		}

		public virtual Stream CreateLibraryProfileStream()
		{
			throw new NotSupportedException("The repository " + Name + " holds no library profile.");
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
