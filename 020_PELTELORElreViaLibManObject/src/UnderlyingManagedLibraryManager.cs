/*
 * Keeps one ordered list of repositories and runs library lookups, installs and uninstalls against
 * it. When a display name appears in several repositories, the earlier one takes precedence. The
 * constructor rebuilds the list from the stored names and folders. InsertRepository,
 * RemoveRepository and MoveRepository write the file-based, non-system repositories back through
 * SaveRepositoryLocations. FindLibrary walks the list through GetLibrary and falls back to library
 * mappings, which combine a local case-insensitive table with the host's mapping providers.
 * Install and uninstall notify listeners through RaiseEvent, which holds events back while a
 * repository is inside a compound operation and replays them when the outermost
 * EndCompoundOperation runs.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Security.Cryptography;
	using PELTELOR.ElreVia.Core;
	using PELTELOR.ElreVia.Core.Components;
	using PELTELOR.ElreVia.Core.Objects;
	using PELTELOR.ElreVia.Core.Options;
	using PELTELOR.ElreVia.Core.Security;
	using PELTELOR.ElreVia.ProjectInfoObject;

	/// <summary>
	/// The managed library manager of the process: every <see cref="ManagedLibraryManager"/> forwards
	/// to it. It holds the repositories in priority order (the user repository under the user's
	/// application data, or under the folder that ELREVIA_LIBRARY_REPOSITORIES names), installs,
	/// finds and uninstalls libraries, and saves the primary project as compiled library. The name,
	/// folder and order of the repositories that are neither system nor virtual ones are kept in the
	/// option storage and read again at start.
	/// </summary>
	internal class UnderlyingManagedLibraryManager
	{
		/// <summary>
		/// Environment variable that names the folder to hold the repositories instead of the user's
		/// application data folder.
		/// </summary>
		internal const string REPOSITORIES_ROOT_VARIABLE = "ELREVIA_LIBRARY_REPOSITORIES";
		/// <summary>
		/// Name and subfolder of the repository that the constructor creates when no usable stored
		/// list exists.
		/// </summary>
		internal const string USER_REPOSITORY_NAME = "User";
		/// <summary>
		/// Folder next to each repository root; MoveBlacklistLibrariesIntoQuarantine puts
		/// blacklisted libraries under it, in a subfolder named after their repository.
		/// </summary>
		internal const string QUARANTINE_FOLDER = "Quarantine";

		/// <summary>
		/// List order is priority: index 0 is searched first by FindLibrary and shadows libraries
		/// of the same display name in GetAllLibraries.
		/// </summary>
		private readonly LibraryRepositoryList _repositories = new LibraryRepositoryList();
		/// <summary>
		/// Source names are compared ignoring case, and this table is consulted before the mapping
		/// providers, so an entry here overrides a provider's target for the same source.
		/// </summary>
		private readonly Dictionary<string, string> _mappings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly LibraryProfileManager _libraryProfileManager = new LibraryProfileManager();
		/// <summary>
		/// Created on the first read of DocumentationProvider and reused afterwards.
		/// </summary>
		private DocumentationProvider _documentationProvider;

		internal const string OPTION_KEY = "LibraryRepositories";

		/// <summary>
		/// The stored lists are used only when both are string arrays, non-empty and of equal
		/// length. For example, two names with one folder fall back to a lone user repository.
		/// </summary>
		internal UnderlyingManagedLibraryManager()
		{
			// The option value can be of any type; the "as" casts make a value of another type
			// count as missing.
			string[] names = RepositoryOptions["Names"] as string[];
			string[] folders = RepositoryOptions["Folders"] as string[];
			if (names == null || folders == null || names.Length == 0 || names.Length != folders.Length)
			{
				// the user repository is there from the start, as after an installation
				string stUserFolder = Path.Combine(RepositoriesRoot, USER_REPOSITORY_NAME);
				Directory.CreateDirectory(stUserFolder);
				// The user repository is not written to the options here; it is stored the first
				// time a repository change calls SaveRepositoryLocations.
				_repositories.Insert(0, new FileBasedManagedLibraryRepository(USER_REPOSITORY_NAME, stUserFolder, false));
				return;
			}
			// Inserting at index i rebuilds the list in stored order, so priorities match what was
			// saved.
			for (int i = 0; i < names.Length; i++)
				_repositories.Insert(i, new FileBasedManagedLibraryRepository(names[i], folders[i], false));
		}

		/// <summary>
		/// Looked up afresh on every access rather than cached, so each read and write goes to the
		/// user root of the option storage.
		/// </summary>
		private static IOptionKey RepositoryOptions => APEnvironment.OptionStorage.GetRootKey(OptionRoot.User).CreateSubKey(OPTION_KEY);

		private void SaveRepositoryLocations()
		{
			// Virtual and system repositories are left out, so after a restart the list holds only
			// the stored ones until those others are inserted again.
			FileBasedManagedLibraryRepository[] repositories = _repositories.OfType<FileBasedManagedLibraryRepository>().Where(r => !r.IsSystemRepository).ToArray();
			// Names and folders are written as parallel arrays of the same order and length, which
			// is what the constructor checks for when reading them back.
			RepositoryOptions["Names"] = repositories.Select(r => r.Name).ToArray();
			RepositoryOptions["Folders"] = repositories.Select(r => r.RootFolder).ToArray();
		}

		/// <summary>
		/// The folder holding the repositories.
		/// </summary>
		internal static string RepositoriesRoot
		{
			get
			{
				// An unset or empty variable selects ApplicationData\ElreVia\Libraries. The
				// variable is read on every access, so a change takes effect on the next read.
				string stRoot = Environment.GetEnvironmentVariable(REPOSITORIES_ROOT_VARIABLE);
				if (string.IsNullOrEmpty(stRoot))
					stRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElreVia", "Libraries");
				return stRoot;
			}
		}

		internal ILibraryProfileManager LibraryProfileMgr => _libraryProfileManager;

		internal ILibraryDocumentationProvider DocumentationProvider
		{
			get
			{
				if (_documentationProvider == null)
					_documentationProvider = new DocumentationProvider();
				return _documentationProvider;
			}
		}

		internal event EventHandler<GlobalManagedLibraryEventArgs> Installed;

		internal event EventHandler<GlobalManagedLibraryEventArgs> Uninstalled;

		internal event EventHandler<CompiledLibrarySavingEventArgs> SavingCompiledLibrary;

		/// <summary>
		/// Raises SavingCompiledLibrary synchronously with the caller's arguments; with no handlers
		/// attached nothing happens.
		/// </summary>
		internal void OnManagedLibrarySaving(CompiledLibrarySavingEventArgs args)
		{
			SavingCompiledLibrary?.Invoke(this, args);
		}

		#region Mappings

		/// <summary>
		/// Merges the local keys with every provider's sources, removing duplicates while ignoring
		/// case. A null provider list or a null source array counts as empty.
		/// </summary>
		internal string[] GetLibraryMappingSources()
		{
			var sources = new HashSet<string>(_mappings.Keys, StringComparer.OrdinalIgnoreCase);
			foreach (ILibraryMappingProvider provider in APEnvironment.LibraryMappingProviders ?? Enumerable.Empty<ILibraryMappingProvider>())
				sources.UnionWith(provider.GetLibraryMappingSources() ?? new string[0]);
			return sources.ToArray();
		}

		/// <summary>
		/// The local table is checked first, then the providers in enumeration order; the first one
		/// that answers wins.
		/// </summary>
		internal bool GetLibraryMappingTarget(string stMappingSource, out string stMappingTarget)
		{
			if (_mappings.TryGetValue(stMappingSource, out stMappingTarget))
				return true;
			foreach (ILibraryMappingProvider provider in APEnvironment.LibraryMappingProviders ?? Enumerable.Empty<ILibraryMappingProvider>())
			{
				if (provider.GetLibraryMappingTarget(stMappingSource, out stMappingTarget))
					return true;
			}
			// A provider may write the out value even when it returns false, so it is reset to
			// null for callers.
			stMappingTarget = null;
			return false;
		}

		internal void SetLibraryMappingTarget(string stMappingSource, string stMappingTarget)
		{
			_mappings[stMappingSource] = stMappingTarget;
		}

		internal void RemoveLibraryMappingTarget(string stMappingSource)
		{
			_mappings.Remove(stMappingSource);
		}

		#endregion

		#region Categories

		/// <summary>
		/// Only repositories with a root folder are read, and each call reads the category files
		/// again. The first category seen for an Id wins, so a higher-priority repository's
		/// definition shadows later ones.
		/// </summary>
		private IEnumerable<LibraryCategory> ReadCategories()
		{
			var result = new Dictionary<Guid, LibraryCategory>();
			foreach (IManagedLibraryRepository repository in _repositories)
			{
				if (repository.RootFolder == null)
					continue;
				foreach (LibraryCategory category in LibraryCategory.Read(Path.Combine(repository.RootFolder, AbstractFileBasedManagedLibraryRepository.CATEGORIES_FILENAME)))
				{
					if (!result.ContainsKey(category.Id))
						result.Add(category.Id, category);
				}
			}
			return result.Values;
		}

		internal ILibraryCategory GetLibraryCategory(Guid categoryId)
		{
			return ReadCategories().FirstOrDefault(c => c.Id == categoryId);
		}

		internal ILibraryCategory[] GetAllLibraryCategories(bool bTopLevelOnly)
		{
			// Top-level categories are those whose ParentCategoryId is Guid.Empty.
			return ReadCategories().Where(c => !bTopLevelOnly || c.ParentCategoryId == Guid.Empty).ToArray<ILibraryCategory>();
		}

		#endregion

		#region Repositories

		internal int RepositoryCount => _repositories.Count;

		internal IRepositoryList AllRepositoriesIncludingDisabled => _repositories;

		internal IManagedLibraryRepository GetRepository(int nIndex)
		{
			// An out-of-range index gives null instead of throwing.
			return nIndex >= 0 && nIndex < _repositories.Count ? _repositories[nIndex] : null;
		}

		internal IManagedLibraryRepository[] GetAllRepositories()
		{
			return _repositories.ToArray();
		}

		internal int FindRepository(IManagedLibraryRepository repos)
		{
			return _repositories.IndexOf(repos);
		}

		internal IManagedLibraryRepository InsertRepository(int nIndex, string stRootFolder, string stName)
		{
			// A non-system repository, so SaveRepositoryLocations stores it right away.
			var repository = new FileBasedManagedLibraryRepository(stName, stRootFolder, false);
			_repositories.Insert(nIndex, repository);
			SaveRepositoryLocations();
			return repository;
		}

		internal void InsertRepository(int nIndex, IManagedLibraryRepository repos)
		{
			// Only repositories derived from AbstractManagedLibraryRepository are accepted,
			// because the other methods reach their internals through Check.
			if (!(repos is AbstractManagedLibraryRepository))
				throw new ArgumentException("Not a repository of the library manager", nameof(repos));
			_repositories.Insert(nIndex, repos);
			SaveRepositoryLocations();
		}

		internal IManagedLibraryRepository InsertSystemRepository(int nIndex, string stRootFolder, string stName)
		{
			// System repository: SaveRepositoryLocations is not called, and its filter would skip
			// this repository anyway, so it is not stored in the options.
			var repository = new FileBasedManagedLibraryRepository(stName, stRootFolder, true);
			_repositories.Insert(nIndex, repository);
			return repository;
		}

		internal IVirtualManagedLibraryRepository InsertVirtualRepository(int nIndex, string stName)
		{
			// Virtual repositories are not stored in the options either.
			var repository = new VirtualManagedLibraryRepository(stName);
			_repositories.Insert(nIndex, repository);
			return repository;
		}

		internal void RemoveRepository(IManagedLibraryRepository repos, bool bDestroy)
		{
			_repositories.Remove(repos);
			// With bDestroy, the repository's cache is deleted as well; repositories not derived
			// from AbstractManagedLibraryRepository skip this step.
			if (bDestroy)
				(repos as AbstractManagedLibraryRepository)?.DeleteCache();
			SaveRepositoryLocations();
		}

		internal void MoveRepository(IManagedLibraryRepository repos, int nNewIndex)
		{
			// The new index counts after the removal. For example, moving A to index 2 in
			// [A,B,C,D] gives [B,C,A,D]. An unknown repository is not inserted, but the locations
			// are saved anyway.
			if (_repositories.Remove(repos))
				_repositories.Insert(nNewIndex, repos);
			SaveRepositoryLocations();
		}

		/// <summary>
		/// Shared guard for every method that needs repository internals; other implementations of
		/// the interface throw ArgumentException.
		/// </summary>
		private static AbstractManagedLibraryRepository Check(IManagedLibraryRepository repos)
		{
			if (!(repos is AbstractManagedLibraryRepository repository))
				throw new ArgumentException("Not a repository of the library manager", nameof(repos));
			return repository;
		}

		internal bool CheckConsistency(IManagedLibraryRepository repos, out string[] messages)
		{
			ConsistencyCheckResult result = Check(repos).CheckConsistency();
			// Returns true only for EConsistencyResult.Consistent; the messages are returned in
			// the order the result holds them.
			messages = result.Messages.Select(m => m.Message).ToArray();
			return result.Result == EConsistencyResult.Consistent;
		}

		internal bool CheckConsistency(string stRootFolder, out string[] messages)
		{
			// Checks any folder without adding it to the list, using a temporary repository whose
			// name is the folder itself.
			return CheckConsistency(new FileBasedManagedLibraryRepository(stRootFolder, stRootFolder, false), out messages);
		}

		internal IRepositoryConsistencyChecker GetRepositoryConsistencyChecker()
		{
			return new RepositoryConsistencyChecker(_repositories);
		}

		#endregion

		#region Libraries

		internal int GetLibraryCount(IManagedLibraryRepository repos)
		{
			return Check(repos).Libraries.Count;
		}

		internal IManagedLibrary[] GetAllLibraries(IManagedLibraryRepository repos)
		{
			return Check(repos).Libraries.ToArray<IManagedLibrary>();
		}

		/// <summary>
		/// The library of the repository with this display name; the version "*" gives the newest one.
		/// Title, version and company are compared as parsed, ignoring case and surrounding blanks.
		/// </summary>
		internal IManagedLibrary GetLibrary(IManagedLibraryRepository repos, string stDisplayName)
		{
			// A null or unparsable display name gives null rather than an exception.
			if (stDisplayName == null || !InternalDisplayNameParser.ParseDisplayName(stDisplayName, out string stTitle, out ILibraryVersion version, out string stCompany))
				return null;
			IEnumerable<ManagedLibrary> candidates = Check(repos).Libraries.Where(l => Matches(l, stTitle, stCompany));
			// An ExactVersion needs equal versions. Any other version kind, such as "*", takes the
			// highest version among the matches, or null when nothing matches.
			if (version is ExactVersion exact)
				return candidates.FirstOrDefault(l => l.Version == exact.ToVersion());
			return candidates.OrderByDescending(l => l.Version).FirstOrDefault();
		}

		private static bool Matches(IManagedLibrary library, string stTitle, string stCompany)
		{
			// A null company on either side counts as empty, so a library without a company
			// matches a name without one. A library with a null title never matches.
			return string.Equals(library.Title?.Trim(), stTitle.Trim(), StringComparison.OrdinalIgnoreCase)
				&& string.Equals((library.Company ?? string.Empty).Trim(), (stCompany ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase);
		}

		internal IManagedLibrary FindLibrary(string stDisplayName, out IManagedLibraryRepository repos)
		{
			return FindLibrary(null, stDisplayName, out repos);
		}

		/// <summary>
		/// The library with this display name from the repository of the highest priority that has it;
		/// a mapped name is followed to its target. The version "*" gives the newest version of all repositories.
		/// </summary>
		internal IManagedLibrary FindLibrary(ILibraryResolutionContext ctx, string stDisplayName, out IManagedLibraryRepository repos)
		{
			repos = null;
			if (string.IsNullOrEmpty(stDisplayName))
				return null;
			IManagedLibrary best = null;
			// An unparsable name counts as not-newest, so the first repository that has it wins.
			bool bNewest = InternalDisplayNameParser.ParseDisplayName(stDisplayName, out _, out ILibraryVersion version, out _) && version is NewestVersion;
			foreach (IManagedLibraryRepository repository in _repositories)
			{
				IManagedLibrary library = GetLibrary(repository, stDisplayName);
				if (library == null)
					continue;
				// For a specific version, the search stops at the first repository in priority
				// order that has the library.
				if (!bNewest)
				{
					repos = repository;
					return library;
				}
				// For "*", the strict comparison keeps the earlier repository on equal versions.
				// For example, 1.2 in User and 1.3 in a later repository gives the later
				// repository's 1.3.
				if (best == null || library.Version > best.Version)
				{
					best = library;
					repos = repository;
				}
			}
			// Mappings are tried only when nothing was found. The target is searched with the same
			// rules and resets repos, and a target equal to the source, ignoring case, is not
			// followed.
			if (best == null && GetLibraryMappingTarget(stDisplayName, out string stTarget) && !string.Equals(stTarget, stDisplayName, StringComparison.OrdinalIgnoreCase))
				return FindLibrary(ctx, stTarget, out repos);
			return best;
		}

		internal IManagedLibrary[] GetAllLibraries(bool bExcludeShadowedLibs)
		{
			var result = new List<IManagedLibrary>();
			var names = new HashSet<string>(DisplayNameComparer.Singleton);
			// Only repositories derived from AbstractManagedLibraryRepository contribute, in
			// priority order.
			foreach (AbstractManagedLibraryRepository repository in _repositories.OfType<AbstractManagedLibraryRepository>())
			{
				foreach (ManagedLibrary library in repository.Libraries)
				{
					// names.Add runs before the flag is tested, so every name is recorded; the
					// first occurrence in priority order is the unshadowed one.
					if (names.Add(library.DisplayName) || !bExcludeShadowedLibs)
						result.Add(library);
				}
			}
			return result.ToArray();
		}

		internal string GetFilePath(IManagedLibrary managedLibrary)
		{
			if (managedLibrary == null)
				throw new ArgumentNullException(nameof(managedLibrary));
			// Only a null argument throws; other IManagedLibrary implementations give a null path.
			return (managedLibrary as ManagedLibrary)?.Path;
		}

		internal string GetFilePath(IManagedLibrary managedLibrary, bool compiled)
		{
			string stPath = GetFilePath(managedLibrary);
			// Returns the path only when its compiled-or-not kind matches the compiled flag,
			// otherwise null.
			return stPath != null && ManagedLibraryManager.StaticIsCompiledLibraryPath(stPath) == compiled ? stPath : null;
		}

		#endregion

		#region Installing

		internal IManagedLibrary InstallLibrary(IManagedLibraryRepository repos, string stPath, bool bOverwrite)
		{
			// Without a query, an installed library of the same version makes the install throw
			// unless bOverwrite is true.
			return InstallLibrary(repos, stPath, bOverwrite, null);
		}

		internal IManagedLibrary InstallLibrary(IManagedLibraryRepository repos, string stPath, QueryOverwriteDelegate queryOverwrite)
		{
			// A null query is replaced by one that answers no, so an existing version is returned
			// instead of an exception.
			return InstallLibrary(repos, stPath, false, queryOverwrite ?? (() => false));
		}

		/// <summary>
		/// Installs a library file. An installed library of the same version is overwritten with
		/// bOverwrite, or when the query says so; the query saying no keeps the installed one, and
		/// without a query the install is refused.
		/// </summary>
		private IManagedLibrary InstallLibrary(IManagedLibraryRepository repos, string stPath, bool bOverwrite, QueryOverwriteDelegate queryOverwrite)
		{
			// Checks run in this order — repository type, null path, extension, file existence —
			// before the file is opened.
			AbstractManagedLibraryRepository repository = Check(repos);
			if (stPath == null)
				throw new ArgumentNullException(nameof(stPath));
			if (!ManagedLibraryManager.StaticIsLibraryPath(stPath))
				throw new ManagedLibraryWrongExtensionException(string.Join(", ", ManagedLibraryManager.ALL_LIB_EXTENSIONS.Select(e => "." + e)));
			if (!File.Exists(stPath))
				throw new FileNotFoundException("The library file does not exist", stPath);

			// ReadLibraryFile has already validated title, version and company, so the casts below
			// hold; a missing default namespace becomes an empty string.
			ReadLibraryFile(stPath, out IProjectInfoObject projectInfo, out string[] dependencies);
			var newLibrary = new ManagedLibrary(stPath, (string)projectInfo.GetValue("Title"), ((IVersion)projectInfo.GetValue("Version")).ToVersion(),
				(string)projectInfo.GetValue("Company"), projectInfo.GetValue("DefaultNamespace") as string ?? string.Empty, null, null);
			string stDisplayName = newLibrary.DisplayName;

			// The display name includes the version, so only a library of the same version counts
			// as existing here.
			ManagedLibrary existing = (ManagedLibrary)GetLibrary(repository, stDisplayName);
			if (existing != null)
			{
				// Replace when bOverwrite is true or the query says yes. When the query says no,
				// the installed library is returned; with neither, the install throws.
				bool bReplace = bOverwrite || (queryOverwrite != null && queryOverwrite());
				if (!bReplace)
				{
					if (queryOverwrite != null)
						return existing;
					throw new InstallLibraryVersionAlreadyExists(stDisplayName);
				}
			}
			// All other versions with the same title and company must share the default namespace,
			// ignoring case. A mismatch throws before anything is uninstalled, leaving the
			// repository unchanged.
			foreach (ManagedLibrary other in repository.Libraries.Where(l => l != existing && Matches(l, newLibrary.Title, newLibrary.Company)).ToArray())
			{
				if (!string.Equals(Common.GetDefaultNamespace(other), Common.GetDefaultNamespace(newLibrary), StringComparison.OrdinalIgnoreCase))
					throw new InstallLibraryNamespacesAreDifferent(stDisplayName, Common.GetDefaultNamespace(other), Common.GetDefaultNamespace(newLibrary));
			}
			// The same-version library is removed only after all checks pass. Its removal raises
			// no Uninstalled event; only Installed is raised for the new one.
			if (existing != null)
				repository.Uninstall(existing);
			ManagedLibrary installed = repository.Install(stPath, projectInfo, dependencies);
			// The Installed event may be deferred by a compound operation, but the interprocess
			// change notice is sent immediately.
			RaiseEvent(repository, new CompoundOperationItem(true, installed));
			Common.InterprocessReliableRepositoryEvents.RaiseRepositoryChanged(repository);
			return installed;
		}

		/// <summary>
		/// Reads the project information and the dependencies (the display names, or default
		/// resolutions, of the pool library manager) of a library file, by opening it as library project.
		/// </summary>
		internal static void ReadLibraryFile(string stPath, out IProjectInfoObject projectInfo, out string[] dependencies)
		{
			// A project already open at this path is reused; only a project opened here is closed
			// in the finally block.
			IProject project = APEnvironment.Engine.Projects.GetProjectByPath(stPath);
			bool bOpened = false;
			try
			{
				if (project == null)
				{
					try
					{
						// The file is opened read-only as a library; any failure is wrapped in
						// ManagedLibraryLoadException.
						project = APEnvironment.Engine.Projects.OpenProject(stPath, new[] { ProjectAttributes.Library, ProjectAttributes.ReadOnly });
					}
					catch (Exception ex)
					{
						throw new ManagedLibraryLoadException(ex);
					}
					bOpened = true;
				}
				int nHandle = project.Handle;
				// The checks run in order and the first missing piece decides the exception. The
				// title must be non-blank, while the company only has to be a string.
				if (!APEnvironment.ObjectMgr.ExistsObject(nHandle, Common.GUID_PROJECTINFOOBJECT)
					|| !(APEnvironment.ObjectMgr.GetObjectToRead(nHandle, Common.GUID_PROJECTINFOOBJECT).Object is IProjectInfoObject info))
					throw new ManagedLibraryNoProjectInfoException();
				if (!(info.GetValue("Title") is string stTitle) || stTitle.Trim().Length == 0)
					throw new ManagedLibraryNoTitleException();
				if (!(info.GetValue("Version") is IVersion))
					throw new ManagedLibraryNoVersionException();
				if (!(info.GetValue("Company") is string))
					throw new ManagedLibraryNoCompanyException();
				// A clone, so the returned information stays usable after the project is closed.
				projectInfo = (IProjectInfoObject)info.Clone();
				var names = new List<string>();
				// Without a pool object, the dependency list is empty. Null or empty names are
				// dropped from it.
				Guid poolGuid = LibraryLoader.FindLibManObject(nHandle, Guid.Empty);
				if (poolGuid != Guid.Empty && APEnvironment.ObjectMgr.GetObjectToRead(nHandle, poolGuid).Object is ILibManObject pool)
				{
					foreach (ILibManItem item in pool)
						names.Add(item is IPlaceholderLibManItem placeholder ? placeholder.DefaultResolution : item.Name);
				}
				dependencies = names.Where(n => !string.IsNullOrEmpty(n)).ToArray();
			}
			finally
			{
				if (bOpened)
					project.Close();
			}
		}

		internal IManagedLibrary InstallVirtualLibrary(IVirtualManagedLibraryRepository repos, IProjectSource source)
		{
			if (!(repos is VirtualManagedLibraryRepository repository))
				throw new ArgumentException("Not a virtual repository of the library manager", nameof(repos));
			var library = new VirtualManagedLibrary(source);
			// An existing library of the same display name is replaced. Unlike a file install, no
			// interprocess notice is sent.
			repository.Install(library);
			RaiseEvent(repository, new CompoundOperationItem(true, library));
			return library;
		}

		internal void UninstallLibrary(IManagedLibraryRepository repos, IManagedLibrary managedLibrary)
		{
			if (managedLibrary == null)
				throw new ArgumentNullException(nameof(managedLibrary));
			AbstractManagedLibraryRepository repository = Check(repos);
			// The library must be a ManagedLibrary held by this very repository. The Uninstalled
			// event is raised or deferred before the removal.
			if (!(managedLibrary is ManagedLibrary library) || !repository.Libraries.Contains(library))
				throw new ManagedLibraryNotInstalledException(managedLibrary.DisplayName);
			RaiseEvent(repository, new CompoundOperationItem(false, library));
			repository.Uninstall(library);
			Common.InterprocessReliableRepositoryEvents.RaiseRepositoryChanged(repository);
		}

		/// <summary>
		/// Moves the installed libraries that the blacklist of the library profile names into the
		/// quarantine folder beside the repository.
		/// </summary>
		internal string[] MoveBlacklistLibrariesIntoQuarantine(IProgressCallback callback)
		{
			// Collects a message for each move and each failure. On abort, the messages so far are
			// returned and the remaining libraries stay in place.
			var messages = new List<string>();
			ILibraryProfileBlacklist blacklist = _libraryProfileManager.Blacklist;
			// Only file-based repositories are scanned; virtual ones are skipped.
			foreach (AbstractFileBasedManagedLibraryRepository repository in _repositories.OfType<AbstractFileBasedManagedLibraryRepository>())
			{
				// ToArray takes a snapshot, because the loop removes libraries from the list it
				// scans.
				foreach (ManagedLibrary library in repository.Libraries.Where(l => blacklist.Contains(l.DisplayName)).ToArray())
				{
					if (callback != null && callback.Aborting)
						return messages.ToArray();
					try
					{
						string stFolder = Path.GetDirectoryName(library.Path);
						// For example, root C:\Repos\User with a library in C:\Repos\User\Lib\1.0
						// gives C:\Repos\Quarantine\User\Lib\1.0.
						string stTarget = Path.Combine(Path.GetDirectoryName(repository.RootFolder), QUARANTINE_FOLDER, repository.Name,
							stFolder.Substring(repository.RootFolder.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
						// Any earlier quarantined copy at the target is deleted and the parent
						// folder created, so Directory.Move does not collide with an existing
						// folder.
						AbstractFileBasedManagedLibraryRepository.DeleteDirectory(stTarget);
						Directory.CreateDirectory(Path.GetDirectoryName(stTarget));
						Directory.Move(stFolder, stTarget);
						// The library leaves the in-memory list only after a successful move; no
						// Uninstalled event or interprocess notice is raised.
						repository.Libraries.Remove(library);
						messages.Add(string.Format(Strings.ManagedLibraryIsInBlacklistException, library.DisplayName) + " -> " + stTarget);
						callback?.TaskProgress(library.DisplayName);
					}
					catch (Exception ex)
					{
						// A failure is recorded for that library and the loop moves on to the next
						// one.
						messages.Add(library.DisplayName + ": " + ex.Message);
					}
				}
			}
			return messages.ToArray();
		}

		#endregion

		#region Events and compound operations

		private void RaiseEvent(AbstractManagedLibraryRepository repository, CompoundOperationItem item)
		{
			// While the repository is inside a compound operation, the event is queued on that
			// repository instead of raised.
			if (repository.CompoundOperationDepth > 0)
			{
				repository.DeferredEvents.Add(item);
				return;
			}
			var args = new GlobalManagedLibraryEventArgs(repository, item.ManagedLibrary);
			if (item.Installation)
				Installed?.Invoke(this, args);
			else
				Uninstalled?.Invoke(this, args);
		}

		internal void BeginCompoundOperation(IManagedLibraryRepository repos)
		{
			// A nesting counter: each Begin needs a matching End before the deferred events fire.
			Check(repos).CompoundOperationDepth++;
		}

		internal void EndCompoundOperation(IManagedLibraryRepository repos)
		{
			AbstractManagedLibraryRepository repository = Check(repos);
			// An End without a matching Begin is ignored, so the counter cannot go negative.
			if (repository.CompoundOperationDepth == 0)
				return;
			if (--repository.CompoundOperationDepth == 0)
			{
				// The queue is copied and cleared first. With the depth back at zero, each
				// replayed item fires immediately, in the order it was recorded.
				CompoundOperationItem[] items = repository.DeferredEvents.ToArray();
				repository.DeferredEvents.Clear();
				foreach (CompoundOperationItem item in items)
					RaiseEvent(repository, item);
			}
		}

		internal bool IsInCompoundOperation(IManagedLibraryRepository repos)
		{
			return Check(repos).CompoundOperationDepth > 0;
		}

		#endregion

		#region Browser and context

		internal ILibraryBrowser GetLibraryBrowser(IProgressCallback callback)
		{
			return GetLibraryBrowser(callback, true);
		}

		internal ILibraryBrowser GetLibraryBrowser(IProgressCallback callback, bool newestVersionsOnly)
		{
			// Shadowed libraries are dropped first. With newestVersionsOnly, libraries are grouped
			// by lower-cased title and company joined with "|", and only the highest version of
			// each group is kept.
			IEnumerable<IManagedLibrary> libraries = GetAllLibraries(true);
			if (newestVersionsOnly)
				libraries = libraries.GroupBy(l => (l.Title + "|" + l.Company).ToLowerInvariant()).Select(g => g.OrderByDescending(l => l.Version).First());
			return new LibraryBrowser(libraries.ToArray(), callback);
		}

		internal ILibraryResolutionContext CreateResolutionContext()
		{
			return new LibraryResolutionContext();
		}

		#endregion

		#region Compiled libraries

		internal static bool IsSignedCompiledLibraryInNewFormat(int nProjectHandle, string stPath)
		{
			// The new format applies when there is no security manager, when code signing is
			// enforced, or when the path has the V3 extension, ignoring case.
			return APEnvironment.SecurityMgrOrNull == null
				|| APEnvironment.SecurityMgrOrNull.X509CertificateProvider.IsUseCaseEnforced(X509UseCase.CodeSign)
				|| (stPath != null && Path.GetExtension(stPath).Equals("." + ManagedLibraryManager.FEXT_COMPILED_LIB_V3, StringComparison.InvariantCultureIgnoreCase));
		}

		internal string GetCompiledLibraryFileExtension(int nProjectHandle)
		{
			GetCompiledLibraryFormats(nProjectHandle, out ICompiledLibraryFormat defaultFormat);
			return defaultFormat.FileExtension;
		}

		internal IEnumerable<ICompiledLibraryFormat> GetCompiledLibraryFormats(int nProjectHandle, out ICompiledLibraryFormat defaultFormat)
		{
			// Called with a null path, so only the first two conditions decide the default. Both
			// formats are offered, legacy first.
			defaultFormat = IsSignedCompiledLibraryInNewFormat(nProjectHandle, null) ? CompiledLibraryFormat.CompiledLibraryV3 : CompiledLibraryFormat.CompiledLibrary;
			return new ICompiledLibraryFormat[] { CompiledLibraryFormat.CompiledLibrary, CompiledLibraryFormat.CompiledLibraryV3 };
		}

		internal void SavePrimaryProjectAsCompiledLibrary(string stPath)
		{
			SavePrimaryProjectAsCompiledLibrary(stPath, null, null, null, null, null);
		}

		internal void SavePrimaryProjectAsCompiledLibraryInLegacyFormat(string stPath)
		{
			SavePrimaryProjectAsCompiledLibrary(stPath);
		}

		internal void SavePrimaryProjectAsCompiledLibrary(string stPath, string stSignatureThumbprint, string stTimestampingServerUrl)
		{
			SavePrimaryProjectAsCompiledLibrary(stPath, null, null, null, stSignatureThumbprint, stTimestampingServerUrl);
		}

		internal void SavePrimaryProjectAsCompiledLibrary(string stPath, Profile profile, IArchiveReporter reporter)
		{
			SavePrimaryProjectAsCompiledLibrary(stPath, profile, reporter, null, null, null);
		}

		internal void SavePrimaryProjectAsCompiledLibrary(string stPath, Profile profile, IArchiveReporter reporter, RSA strongName)
		{
			SavePrimaryProjectAsCompiledLibrary(stPath, profile, reporter, strongName, null, null);
		}

		private void SavePrimaryProjectAsCompiledLibrary(string stPath, Profile profile, IArchiveReporter reporter, RSA strongName, string stSignatureThumbprint, string stTimestampingServerUrl)
		{
			// A new creator service is made for each save and given this manager and the shared
			// documentation provider, cast to its concrete type.
			new CompiledLibraryCreatorService(this, profile, reporter, strongName, stSignatureThumbprint, stTimestampingServerUrl, (DocumentationProvider)DocumentationProvider)
				.SavePrimaryProjectAsCompiledLibrary(stPath);
		}

		internal void CreateStrongNameFile(string stPath)
		{
			StrongName.CreateStrongNameFile(stPath);
		}

		internal RSA LoadStrongNameFile(string stPath)
		{
			return StrongName.LoadStrongNameFile(stPath);
		}

		internal string GetPublicKeyToken(RSA strongName)
		{
			return StrongName.GetPublicKeyToken(strongName);
		}

		#endregion
	}
}
