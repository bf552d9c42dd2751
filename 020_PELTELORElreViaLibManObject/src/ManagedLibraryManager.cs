using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.ProjectInfoObject;
using Path = System.IO.Path;

namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// Central LibraryManager-plugin
	/// </summary>
	[TypeGuid("{2846AD45-4AB1-4511-8FB7-FA0376C588D6}")]
	// - In this class there are a lot of public methods, it makes to no sense to implement these methods in separate classes.
	// - Class cannot be divided into subclasses because of the released interfaces containing the methods.
	[SuppressMessage("Major Code Smell", "S1200:Classes should not be coupled to too many other classes (Single Responsibility Principle)", Justification = "Class cannot be divided into subclasses because of released interfaces")]
	public class ManagedLibraryManager : IManagedLibraryManager16, IManagedLibraryManager15, IManagedLibraryManager14, IManagedLibraryManager13, IManagedLibraryManager12, IManagedLibraryManager11, IManagedLibraryManager10, IManagedLibraryManager9, IManagedLibraryManager8, IManagedLibraryManager7, IManagedLibraryManager6, IManagedLibraryManager5, IManagedLibraryManager4, IManagedLibraryManager3, IManagedLibraryManager2, IManagedLibraryManager, IContainerLibraryChecker, INamespaceConflictChecker, ICompiledLibraryCreator2, ICompiledLibraryCreator
	{
		#region Constants

		internal const string LM_AUX_NAME = "__languagemodel.auxiliary";
		internal const string LM_AUX_WO_PARSETREE_NAME = "__languagemodel2.auxiliary";
		internal const string LM_PARSETREE_AUX_EXT = ".ilm.auxiliary";
		internal const string FEXT_SOURCE_LIB = "library";
		internal const string FEXT_COMPILED_LIB = "compiled-library";
		internal const string FEXT_COMPILED_LIB_GE33 = "compiled-library-ge33";
		internal const string FEXT_COMPILED_LIB_V3 = "compiled-library-v3";

		internal static readonly byte[] ARCHIVE_EMBEDDED_SIGNATURE_MAGIC = new Guid("{A7D5A610-EF6B-4DA0-B4DE-2C309FBC0BC5}").ToByteArray();

		internal static readonly string[] COMPILED_LIB_EXTENSIONS = new string[] { FEXT_COMPILED_LIB_V3, FEXT_COMPILED_LIB_GE33, FEXT_COMPILED_LIB };

		internal static readonly string[] ALL_LIB_EXTENSIONS = new string[] { FEXT_COMPILED_LIB_V3, FEXT_COMPILED_LIB_GE33, FEXT_COMPILED_LIB, FEXT_SOURCE_LIB };

		#endregion



		#region Public properties

		/// <summary>
		/// Singleton class providing the functionality of ManagedLibraryManager
		/// </summary>
		internal static UnderlyingManagedLibraryManager Singleton { get; }

		/// <summary>
		/// The manager of library profiles
		/// </summary>
		public ILibraryProfileManager LibraryProfileMgr => Singleton.LibraryProfileMgr;

		#endregion



		#region Internal properties

		/// <summary>
		/// This static property reflects the verification state of the most recent signed library package being loaded.
		/// It is reset at the beginning of any operation that loads signed library packages and can be used to query
		/// the overall verification state of all signed library packages that were loaded by that operation.
		/// The possible values are best compared against the individual severities, taking into account that they are flags
		/// where an unsigned or technical fault state masks a negative verification state.
		/// </summary>
		internal static EAuthZipArchiveVerificationState LastSignedLibraryVerificationState { get; private set; } = EAuthZipArchiveVerificationState.Okay;

		#endregion



		#region Static constructor

		/// <summary>
		/// The static constructor runs once per process before the first use of the class, so the
		/// shared singleton exists and blacklisted libraries are moved to quarantine before any
		/// instance or static member is used.
		/// </summary>
		static ManagedLibraryManager()
		{
			Singleton = new UnderlyingManagedLibraryManager();
			// No progress callback is passed here, so the quarantine move at start-up reports no
			// progress.
			Singleton.MoveBlacklistLibrariesIntoQuarantine(null);
		}

		#endregion



		#region Constructor

		/// <summary>
		/// Creates a new ManagedLibraryManger instance
		/// </summary>
		public ManagedLibraryManager()
		{
			// Every instance subscribes to the shared singleton and is never unsubscribed here, so
			// each instance stays reachable from the singleton for as long as it lives.
			Singleton.Installed += HandleInstalled;
			Singleton.Uninstalled += HandleUninstalled;

			// When no internet connection is available the shared verification state is set for
			// all instances, so publisher identities that cannot be checked online are reported as
			// unknown.
			if (!InternetConnectivityChecker.IsInternetConnectionAvailable())
				LastSignedLibraryVerificationState = EAuthZipArchiveVerificationState.UnknownPublisherIdentityOrLacksInternetConnection;
		}

		#endregion



		#region Implementation of IManagedLibraryManager2

		/// <summary>
		/// Packs the primary project as a compiled library and saves the resulting library at the specified path.
		/// </summary>
		/// <param name="stPath">File path of the library to be created</param>
		/// <param name="profile">Profile to use for deta collection. Can be <see langword="null"/>.</param>
		/// <param name="reporter">Reporter to report on messages during library creation. Can be <see langword="null"/>.</param>
		public void SavePrimaryProjectAsCompiledLibrary(string stPath, Profile profile, IArchiveReporter reporter)
		{
			Singleton.SavePrimaryProjectAsCompiledLibrary(stPath, profile, reporter);
		}

		/// <summary>
		/// Packs the primary project as a signed compiled library and saves the resulting library at the specified path.
		/// </summary>
		/// <param name="stPath">File path of the library to be created</param>
		/// <param name="profile">Profile to use for deta collection. Can be <see langword="null"/>.</param>
		/// <param name="reporter">Reporter to report on messages during library creation. Can be <see langword="null"/>.</param>
		/// <param name="strongName">A strong name file, signed with the private key belonging to the publisher's code signing certificate used to create the strong name file.
		/// Can be <see langword="null"/> if library is not signed.</param>
		public void SavePrimaryProjectAsCompiledLibrary(string stPath, Profile profile, IArchiveReporter reporter, RSA strongName)
		{
			Singleton.SavePrimaryProjectAsCompiledLibrary(stPath, profile, reporter, strongName);
		}

		/// <summary>
		/// Creates a strong name file for public key signing of a library.
		/// </summary>
		/// <param name="path">Path to the strong name file</param>
		public void CreateStrongNameFile(string path)
		{
			Singleton.CreateStrongNameFile(path);
		}

		/// <summary>
		/// Loads a strong name file for public key signing of a library.
		/// </summary>
		/// <param name="path">Path to the strong name file</param>
		/// <returns>Strong name used for library signing</returns>
		public RSA LoadStrongNameFile(string path)
		{
			return Singleton.LoadStrongNameFile(path);
		}

		/// <summary>
		/// Gets the public key token of a strong name. 
		/// </summary>
		/// <param name="strongName">Strong name</param>
		/// <returns>Public key token of the strong name</returns>
		public string GetPublicKeyToken(RSA strongName)
		{
			return Singleton.GetPublicKeyToken(strongName);
		}

		/// <summary>
		/// Stores the ZIP compressed representation of the primary project, which is usable as library, at the specified path.
		/// In Compact-Projects the compiled object file is included in the archive.
		/// The library will use the old representation which is supported by V2 and V3.xxx versions.
		/// </summary>
		/// <param name="stPath">
		/// The path to store the library at.
		/// </param>
		public void SavePrimaryProjectAsCompiledLibraryInLegacyFormat(string stPath)
		{
			Singleton.SavePrimaryProjectAsCompiledLibraryInLegacyFormat(stPath);
        }

        /// <summary>
        /// Stores the ZIP compressed representation of the primary project, which is usable as library, at the specified path.
        /// In Compact-Projects the compiled object file is included in the archive.
        /// </summary>
        /// <param name="stPath">
        /// The path to store the library at.
        /// </param>
        public void SavePrimaryProjectAsCompiledLibrary(string stPath)
		{
			Singleton.SavePrimaryProjectAsCompiledLibrary(stPath);
		}

		/// <summary>
		/// Stores the ZIP compressed representation of the primary project, which is usable as library, at the specified path.
		/// In Compact-Projects the compiled object file is included in the archive.
		/// </summary>
		/// <param name="stPath">
		/// The path to store the library at.
		/// </param>
		/// <param name="stSignatureThumbprint">Thumbprint of the certificate used to sign the library. Can be null indicating that the library is not signed</param>
		/// <param name="stTimestampingServerUrl">the URL of the timestamping server used. Can be null indicating that the library must not be timestamped.</param>
		public void SavePrimaryProjectAsCompiledLibrary(string stPath, string stSignatureThumbprint, string stTimestampingServerUrl)
		{
			Singleton.SavePrimaryProjectAsCompiledLibrary(stPath, stSignatureThumbprint, stTimestampingServerUrl);
		}

		#endregion



		#region Implementation of IManagedLibraryManager

		/// <summary>
		/// Gets a list of placeholder library names.
		/// Each name must not exist as an installed library.
		/// A source (=> GetLibraryResolution) must return an existing installed library (=> GetLibrary).
		/// </summary>
		/// <returns>List of placeholder library names</returns>
		public string[] GetLibraryMappingSources()
		{
			return Singleton.GetLibraryMappingSources();
		}

		/// <summary>
		/// Returns the target library name for the given mapping placeholder.
		/// </summary>
		/// <param name="stMappingSource">Placeholder library name.</param>
		/// <param name="stMappingTarget">Returns name of library the source is mapped to.</param>
		/// <returns>Flag signaling if stMappingSource is known.</returns>
		public bool GetLibraryMappingTarget(string stMappingSource, out string stMappingTarget)
		{
			return Singleton.GetLibraryMappingTarget(stMappingSource, out stMappingTarget);
		}

		/// <summary>
		/// Defines the target library name for the given mapping placeholder.
		/// </summary>
		/// <param name="stMappingSource">Placeholder library name.</param>
		/// <param name="stMappingTarget">New placeholder value</param>
		public void SetLibraryMappingTarget(string stMappingSource, string stMappingTarget)
		{
			Singleton.SetLibraryMappingTarget(stMappingSource, stMappingTarget);
		}

		/// <summary>
		/// Remove the mapping for the given placeholder.
		/// </summary>
		/// <param name="stMappingSource">Placeholder to be removed</param>
		public void RemoveLibraryMappingTarget(string stMappingSource)
		{
			Singleton.RemoveLibraryMappingTarget(stMappingSource);
		}

		/// <summary>
		/// Retrieves the category with the given ID.
		/// </summary>
		/// <param name="categoryId">Category ID</param>
		/// <returns>Category</returns>
		public ILibraryCategory GetLibraryCategory(Guid categoryId)
		{
			return Singleton.GetLibraryCategory(categoryId);
		}

		/// <summary>
		/// Returns all defined categories.
		/// </summary>
		/// <param name="bTopLevelOnly">
		/// true: if only the categories without a parent should be returned<br/>
		/// false: if all defined library categories should be returned
		/// </param>
		/// <returns>The categories</returns>
		public ILibraryCategory[] GetAllLibraryCategories(bool bTopLevelOnly)
		{
			return Singleton.GetAllLibraryCategories(bTopLevelOnly);
        }

        /// <summary>
		/// Gets the number of registered repositories.
		/// </summary>
		public int RepositoryCount => Singleton.RepositoryCount;

        /// <summary>
		/// Provides access to the registered library repositories by index.
		/// </summary>
		/// <param name="nIndex">Index of library repository</param>
		/// <retuns>Library repository</retuns>
		public IManagedLibraryRepository GetRepository(int nIndex)
		{
			return Singleton.GetRepository(nIndex);
		}

		/// <summary>
		/// Gets all managed library repositories.
		/// </summary>
		/// <returns>The repositories</returns>
		public IManagedLibraryRepository[] GetAllRepositories()
		{
			return Singleton.GetAllRepositories();
		}

		/// <summary>
		/// Determines the index of the given library repository.
		/// </summary>
		/// <param name="repos">The library repository</param>
		/// <returns>Index of the given library in the local repository list or -1 if the repository ist not locally registered.</returns>
		public int FindRepository(IManagedLibraryRepository repos)
		{
			return Singleton.FindRepository(repos);
		}

		#region Inserting repositories

		/// <summary>
		/// Creates a new library repository at the given position appended at the specified folder.
		/// </summary>
		/// <param name="nIndex">Index of the repository in the list of library repositories</param>
		/// <param name="stRootFolder">Root folder of the repository</param>
		/// <param name="stName">Name of the repository</param>
		/// <returns>Library repository</returns>
		public IManagedLibraryRepository InsertRepository(int nIndex, string stRootFolder, string stName)
		{
			return Singleton.InsertRepository(nIndex, stRootFolder, stName);
		}

		/// <summary>
		/// Inserts an existing library repository at the given position.
		/// </summary>
		/// <param name="nIndex">Index of the repository in the list of library repositories</param>
		/// <param name="repos">The library repository to be inserted</param>
		public void InsertRepository(int nIndex, IManagedLibraryRepository repos)
		{
			Singleton.InsertRepository(nIndex, repos);
		}

		/// <summary>
		/// Creates a new system library repository at the given position appended at the specified folder.
		/// </summary>
		/// <param name="nIndex">Index of the repository in the list of library repositories</param>
		/// <param name="stRootFolder">Root folder of the repository</param>
		/// <param name="stName">Name of the repository</param>
		/// <returns>Library repository</returns>
		public IManagedLibraryRepository InsertSystemRepository(int nIndex, string stRootFolder, string stName)
		{
			return Singleton.InsertSystemRepository(nIndex, stRootFolder, stName);
		}

		/// <summary>
		/// Creates a new virtual library repository at the given position.
		/// </summary>
		/// <param name="nIndex">Index of the repository in the list of library repositories</param>
		/// <param name="stName">Name of the repository</param>
		/// <returns>Library repository</returns>
		public IVirtualManagedLibraryRepository InsertVirtualRepository(int nIndex, string stName)
		{
			return Singleton.InsertVirtualRepository(nIndex, stName);
		}

		#endregion

		#region Removing and moving repositories

		/// <summary>
		/// Removes the given library repository.
		/// </summary>
		/// <param name="repos">The repository to be removed.</param>
		/// <param name="bDestroy">If <see langword="true"/>, the repository instance will be explicitly uninitialized, otherwise
		/// it will not. This parameter does not affect the actual registry settings of the repository.</param>
		public void RemoveRepository(IManagedLibraryRepository repos, bool bDestroy)
		{
			Singleton.RemoveRepository(repos, bDestroy);
		}

		/// <summary>
		/// Changes the index of the given repository.
		/// </summary>
		/// <param name="repos">The repository to be moved</param>
		/// <param name="nNewIndex">The new index</param>
		public void MoveRepository(IManagedLibraryRepository repos, int nNewIndex)
		{
			Singleton.MoveRepository(repos, nNewIndex);
		}

		#endregion

		#region Managing libraries

		/// <summary>
		/// Determines the total number of libraries in the given repository.
		/// </summary>
		/// <param name="repos">The library repository</param>
		/// <returns>Number of libraries in the given repository</returns>
		public int GetLibraryCount(IManagedLibraryRepository repos)
		{
			return Singleton.GetLibraryCount(repos);
		}

		/// <summary>
		/// Gets a library by name.
		/// </summary>
		/// <param name="repos">The repository to search for the given library</param>
		/// <param name="stDisplayName">Requested library</param>
		/// <returns>The requested library or <see langword="null"/> if no such library could be found.</returns>
		public IManagedLibrary GetLibrary(IManagedLibraryRepository repos, string stDisplayName)
		{
			return Singleton.GetLibrary(repos, stDisplayName);
		}

		/// <summary>
		/// Gets all libraries in the given repository.
		/// </summary>
		/// <param name="repos">The library repository</param>
		/// <returns>All libraries in the repository</returns>
		public IManagedLibrary[] GetAllLibraries(IManagedLibraryRepository repos)
		{
			return Singleton.GetAllLibraries(repos);
		}

		/// <summary>
		/// Installs the given library file (.library or .compiled-library) in the library repository.
		/// </summary>
		/// <param name="repos">The library repository.</param>
		/// <param name="stPath">The library to install.</param>
		/// <param name="bOverwrite">If <see langword="true"/>, automatically overwrite the library if it has been installed already.
		/// This parameter does not affect the behaviour in case of differing namespaces. Installation will fail in this case as usual.</param>
		/// <exception cref="ArgumentException"><paramref name="repos"/> is not a valid repository.</exception>
		/// <exception cref="InstallLibraryPathAlreadyExists">The <paramref name="bOverwrite"/> parameter is <see langword="false"/>
		/// and the source path you are trying to install is already present in the library repository.</exception>
		/// <exception cref="InstallLibraryVersionAlreadyExists">The <paramref name="bOverwrite"/> parameter is <see langword="false"/>
		/// and the exact version you are trying to install is already present in the library repository, but at a differing file path.</exception>
		/// <exception cref="InstallLibraryNameAlreadyExists">The <paramref name="bOverwrite"/> parameter is <see langword="false"/>
		/// and another library under the same name already exists in the library repository.</exception>
		/// <exception cref="InstallLibraryNamespacesAreDifferent">The library you are installing has a different namespace than
		/// another library already installed in the repository, but the libraries have the same name.</exception>
		/// <returns>The installed library or the previously registered (and overwritten) library if library was already installed and <paramref name="bOverwrite"/> is <see langword="true"/>.</returns>
		public IManagedLibrary InstallLibrary(IManagedLibraryRepository repos, string stPath, bool bOverwrite)
		{
			return Singleton.InstallLibrary(repos, stPath, bOverwrite);
		}

		/// <summary>
		/// Installs the given library file (.library or .compiled-library) in the library repository.
		/// </summary>
		/// <param name="repos">The library repository.</param>
		/// <param name="stPath">The library to install.</param>
		/// <param name="queryOverwrite">Callback or <see langword="null"/>. Determines if the library will be overwritten in case it already exists.</param>
		/// <returns>The installed library or the previously registered (and overwritten) library if library was already installed and the callback returned <see langword="true"/>.</returns>
		public IManagedLibrary InstallLibrary(IManagedLibraryRepository repos, string stPath, QueryOverwriteDelegate queryOverwrite)
		{
			return Singleton.InstallLibrary(repos, stPath, queryOverwrite);
		}

		/// <summary>
		/// Installs the given project object in the library repository.
		/// </summary>
		/// <param name="repos">The virtual library repository</param>
		/// <param name="source">The project</param>
		/// <returns>The installed project</returns>
		public IManagedLibrary InstallVirtualLibrary(IVirtualManagedLibraryRepository repos, IProjectSource source)
		{
			return Singleton.InstallVirtualLibrary(repos, source);
		}

		/// <summary>
		/// Removes a library from the repository, deleting the library file(s).
		/// </summary>
		/// <param name="repos">The library repository</param>
		/// <param name="managedLibrary">The library that is to be removed</param>
		/// <exception cref="ArgumentNullException"><paramref name="managedLibrary"/> cannot be <see langword='null'/>.</exception>
		public void UninstallLibrary(IManagedLibraryRepository repos, IManagedLibrary managedLibrary)
		{
			Singleton.UninstallLibrary(repos, managedLibrary);
		}

		#endregion

		#region Library resolving

		/// <summary>
		/// Finds the library with the given exact display name.
		/// Searches first in the highest priority repository; if not found, continues with lower priority repositories.
		/// Returns the first found library.
		/// </summary>
		/// <param name="stDisplayName">Name of the library to find</param>
		/// <param name="repos">Output parameter to store the repository of the returned library</param>
		/// <returns>Library with the given name or <see langword="null"/> if neither the library nor a placeholder exists.</returns>
		public IManagedLibrary FindLibrary(string stDisplayName, out IManagedLibraryRepository repos)
		{
			return Singleton.FindLibrary(stDisplayName, out repos);
		}

		/// <summary>
		/// Finds the library with the given exact display name.
		/// Searches first in the highest priority repository; if not found, continues with lower priority repositories.
		/// Returns the first found library.
		/// </summary>
		/// <param name="ctx">Library Resolution Context</param>
		/// <param name="displayName">Name of the library to find</param>
		/// <param name="repos">Output parameter to store the repository of the returned library</param>
		/// <returns>Library with the given name or <see langword="null"/> if neither the library nor a placeholder exists.</returns>
		public IManagedLibrary FindLibrary(ILibraryResolutionContext ctx, string displayName, out IManagedLibraryRepository repos)
		{
			return Singleton.FindLibrary(ctx, displayName, out repos);
		}

		/// <summary>
		/// Returns all installed libraries.
		/// </summary>
		/// <param name="bExcludeShadowedLibs">If true shadowed libraries are excluded.</param>
		/// <returns>Array of all managed libraries.</returns>
		public IManagedLibrary[] GetAllLibraries(bool bExcludeShadowedLibs)
		{
			return Singleton.GetAllLibraries(bExcludeShadowedLibs);
		}

		#endregion

		/// <summary>
		/// Returns the full path of the source file of the given library.
		/// </summary>
		/// <param name="managedLibrary">The library for which the path is to be determined.</param>
		/// <returns>The full source path.</returns>
		public string GetFilePath(IManagedLibrary managedLibrary)
		{
			return Singleton.GetFilePath(managedLibrary);
		}

		/// <summary>
		/// Returns the full path of the file of the given library and type.
		/// </summary>
		/// <param name="managedLibrary">The library for which the path is to be determined.</param>
		/// <param name="compiled">
		/// <see langword="true"/> to determine the path of the compiled variant of the library,<para/>
		/// otherwise <see langword="false"/> to determine the path of the source variant of the library.
		/// </param>
		/// <returns>The file path or <see langword="null"/> if the requested variant of the library is not installed.</returns>
		public string GetFilePath(IManagedLibrary managedLibrary, bool compiled)
		{
			return Singleton.GetFilePath(managedLibrary, compiled);
		}

		/// <summary>
		/// Checks whether the repository registry settings are consistent.
		/// </summary>
		/// <param name="repos">Library repository, which should be checked.</param>
		/// <param name="messages">Issue messages encountered during the check.</param>
		/// <returns>True if settings are consistent, false otherwise.</returns>
		public bool CheckConsistency(IManagedLibraryRepository repos, out string[] messages)
		{
			return Singleton.CheckConsistency(repos, out messages);
		}

		/// <summary>
		/// Checks whether the library installation settings located at the specified path are valid and consistent.
		/// </summary>
		/// <param name="stRootFolder">The folder at which the library installation settings are located.<para/>
		/// If the folder is located under the framework installation directory, the framework installation directory will be
		/// substituted for a placeholder.</param>
		/// <param name="messages">Diagnostic messages</param>
		/// <returns>True if settings are consistent</returns>
		public bool CheckConsistency(string stRootFolder, out string[] messages)
		{
			return Singleton.CheckConsistency(stRootFolder, out messages);
		}

		/// <summary>
		/// Gets a library browser, which collects all available information about libraries in all repositories,
		/// which can be used for easy browsing.
		/// </summary>
		/// <param name="callback">Callback to report progress information but also to cancel the preparation.</param>
		/// <returns>The library browser</returns>
		public ILibraryBrowser GetLibraryBrowser(IProgressCallback callback)
		{
			return Singleton.GetLibraryBrowser(callback);
		}

		/// <summary>
		/// Gets a library browser, which collects all available information about libraries in all repositories,
		/// which can be used for easy browsing.
		/// </summary>
		/// <param name="callback">Callback to report progress information but also to cancel the preparation.</param>
		/// <param name="newestVersionsOnly">If <see langword="true"/>, only library entries for libraries with the newest version are included.<para/>
		/// If <see langword="false"/>, library entries of all library versions will be included in the result, which might be
		/// redundant. Suitable for display in the library browser.</param>
		/// <returns>The library browser</returns>
		public ILibraryBrowser GetLibraryBrowser(IProgressCallback callback, bool newestVersionsOnly)
		{
			return Singleton.GetLibraryBrowser(callback, newestVersionsOnly);
		}

		/// <summary>
		/// Moves installed libraries that match blacklisting criteria into the quarantine repository.
		/// </summary>
		/// <param name="callback">The progress callback.</param>
		/// <returns>Issue messages encountered during the moving.</returns>
		public string[] MoveBlacklistLibrariesIntoQuarantine(IProgressCallback callback)
		{
			return Singleton.MoveBlacklistLibrariesIntoQuarantine(callback);
		}

		#endregion

		#region Events

		/// <summary>
		/// Signals that a library has been installed.
		/// </summary>
		public event EventHandler<GlobalManagedLibraryEventArgs> Installed;

		/// <summary>
		/// Signals that a library is about to be uninstalled.
		/// </summary>
		public event EventHandler<GlobalManagedLibraryEventArgs> Uninstalled;

		#endregion

		#region Compound Operations

		/// <summary>
		/// Begins a compound operation.
		/// Repository navigation requests will not trigger events and internal updates will only happen when the compound operation has completed.
		/// Calls can be nested in which case the compound operation will effectively only end when the outermost <see cref="EndCompoundOperation"/> is called.
		/// </summary>
		/// <param name="repos">The library repository.</param>
		public void BeginCompoundOperation(IManagedLibraryRepository repos)
		{
			Singleton.BeginCompoundOperation(repos);
		}

		/// <summary>
		/// Ends a compound operation and causes repository navigation requests and change events to stop deferring actions.
		/// Calls can be nested in which case the compound operation will effectively only end when the outermost <see cref="EndCompoundOperation"/> is called.
		/// </summary>
		/// <param name="repos">The library repository.</param>
		public void EndCompoundOperation(IManagedLibraryRepository repos)
		{
			Singleton.EndCompoundOperation(repos);
		}

		/// <summary>
		/// Determines whether a repository is currently in a compound operation.
		/// </summary>
		/// <param name="repos">The library repository.</param>
		/// <returns><see langword="true"/> if the repository is in a compound operation, otherwise <see langword="false"/>.
		/// </returns>
		public bool IsInCompoundOperation(IManagedLibraryRepository repos)
		{
			return Singleton.IsInCompoundOperation(repos);
		}

		#endregion

		#region Private event handlers

		/// <summary>
		/// Raises the <see cref="Installed"/> event.
		/// </summary>
		/// <param name="e">Event parameters</param>
		protected virtual void OnInstalled(GlobalManagedLibraryEventArgs e)
		{
			// The event is raised with this instance as sender, not the singleton that raised the
			// original event.
			Installed?.Invoke(this, e);
		}

		/// <summary>
		/// Raises the <see cref="Uninstalled"/> event.
		/// </summary>
		/// <param name="e">Event parameters</param>
		protected virtual void OnUninstalled(GlobalManagedLibraryEventArgs e)
		{
			Uninstalled?.Invoke(this, e);
		}

		#endregion private event handlers

		private void HandleInstalled(object sender, GlobalManagedLibraryEventArgs e)
		{
			OnInstalled(e);
		}

		private void HandleUninstalled(object sender, GlobalManagedLibraryEventArgs e)
		{
			OnUninstalled(e);
		}

		#region IManagedLibraryManager3 Members

		/// <summary>
		/// Creates a library resolution context.<para/>
		/// In case of consecutive build operations in the same project, the returned context shall usually be
		/// the same for all calls in the same build cycle. It is not advised to reuse a context after resetting
		/// the internal state of the compiler.
		/// </summary>
		/// <returns>A library resolution context.</returns>
		public ILibraryResolutionContext CreateResolutionContext()
		{
			return Singleton.CreateResolutionContext();
		}

		/// <summary>
		/// Gets an interface to retrieve documentation for libraries.
		/// May return <see langword='null'/> if not supported.
		/// </summary>
		public ILibraryDocumentationProvider DocumentationProvider => Singleton.DocumentationProvider;

		#endregion

		#region IManagedLibraryManager4 Members

		/// <summary>
		/// Gets a list of all installed <see cref="IManagedLibraryRepository"/> (including disabled repositories)
		/// installed on the system.
		/// </summary>
		public IRepositoryList AllRepositoriesIncludingDisabled => Singleton.AllRepositoriesIncludingDisabled;

        #endregion

        #region IManagedLibraryManager5 Members

        /// <summary>
        /// Defines an event that will be raised before a compiled library is saved which is going to be used in this project.
        /// </summary>
        public event EventHandler<CompiledLibrarySavingEventArgs> SavingCompiledLibrary
        {
            add
            {
                // Handlers are attached directly to the singleton, so a handler added through any
                // instance fires for saves started through any other instance.
                Singleton.SavingCompiledLibrary += value;
            }
            remove
            {
                Singleton.SavingCompiledLibrary -= value;
            }
        }

        #endregion

        #region IContainerLibraryChecker Members

        /// <summary>
        /// Checks whether a project is a container library.
        /// </summary>
        public IEnumerable<IContainerLibIssue> CheckContainerLibrary(bool bCheckAllPoolObjects, ILMCompiledApplicationSet cas)
        {
            // With bCheckAllPoolObjects false the method returns null at once and no container
            // check runs.
            if (bCheckAllPoolObjects)
            {
                bool isLibraryProject = Common.IsLibraryProject(APEnvironment.Engine.Projects.PrimaryProject);
                // Object guid looked up as the project information object of a library project;
                // the check only runs when that object exists in the primary project.
                Guid uidLibMan = new Guid("{11C0FC3A-9BCF-4dd8-AC38-EFB93363E521}");
                if (isLibraryProject &&
                    APEnvironment.ObjectMgr.ExistsObject(APEnvironment.Engine.Projects.PrimaryProject.Handle, uidLibMan))
                {
                    IProjectInfoObject prjInfoObject = (IProjectInfoObject)APEnvironment.ObjectMgr.GetObjectToRead(
                        APEnvironment.Engine.Projects.PrimaryProject.Handle, uidLibMan).Object;
                    if (prjInfoObject.ContainsValue("IsContainerLibrary"))
                    {
                        object oValue = prjInfoObject.GetValue("IsContainerLibrary");
                        // The value must be a boxed bool that is true; a missing key, a value of
                        // another type or false all lead to null.
                        if (oValue is bool && (bool)oValue)
                            return CheckForContainerLibrary(cas);
                    }
                }
            }
            // Null rather than an empty sequence signals that no container issues were found.
            return null;
        }

        #endregion

        #region INamespaceConflictChecker Members

        /// <summary>
        /// Checks whether a namespace conflict exists
        /// </summary>
        public IEnumerable<INamespaceConflictIssue> CheckConflictingNamespace(string stNamespace)
        {
            // Every library manager object in the primary project is scanned, so a namespace can
            // be reported more than once if several objects reference libraries with that
            // namespace.
            List<INamespaceConflictIssue> lstIssues = new List<INamespaceConflictIssue>();
            ILanguageModelBuilder11 lmBuilder = null;
            int nProjectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
            foreach (Guid uidObject in APEnvironment.ObjectMgr.GetAllObjects(nProjectHandle))
            {
                IMetaObjectStub stub = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, uidObject);
                if (!typeof(ILibManObject).IsAssignableFrom(stub.ObjectType))
                    continue;
                ILibManObject libManObj = (ILibManObject)APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle, uidObject).Object;
                // GetAllLibraries is called with true, and its items are compared against the
                // requested namespace one by one.
                foreach (ILibManItem item in libManObj.GetAllLibraries(true))
                {
                    // The comparison ignores case by lower-casing both sides with the invariant
                    // culture, so "Util" and "UTIL" clash. A null item namespace or a null
                    // stNamespace throws here.
                    if (item.Namespace.ToLowerInvariant() == stNamespace.ToLowerInvariant())
                    {
                        if (lmBuilder == null)
                            lmBuilder = APEnvironment.LMServiceProvider.CreatorService.CreateLanguageModelBuilder() as ILanguageModelBuilder11;
                        // The position points at the library item inside the owning object, using
                        // offset 0 and length 1.
                        ISourcePosition pos = lmBuilder?.CreateSourcePosition(nProjectHandle, uidObject, item.Id,
                            0, 1);
                        IPlaceholderLibManItem itemAsPlaceholder = item as IPlaceholderLibManItem;
                        // For a placeholder item the display name of the library it resolves to is
                        // reported; otherwise, or when the placeholder has no resolution, the
                        // item's own name is used.
                        IManagedLibrary managedLibrary = itemAsPlaceholder?.EffectiveResolution;
                        string stLibraryDisplayName = managedLibrary != null ? managedLibrary.DisplayName : item.Name;
                        lstIssues.Add(new NamespaceConflictIssue(pos, Severity.Error, stNamespace, stLibraryDisplayName));
                    }
                }
            }
            // As with the container check, an empty result is returned as null.
            if (lstIssues.Count > 0)
                return lstIssues;
            return null;
        }

        #endregion

        #region internal
        private static IEnumerable<IContainerLibIssue> CheckForContainerLibrary(ILMCompiledApplicationSet cas)
        {
            List<IContainerLibIssue> lstIssue = new List<IContainerLibIssue>();
            ILanguageModelBuilder11 builder = null;

            // check the symbols if they have LibraryPath = null or LibaryPath = ""
            //      the path depends on the implementing object (FB,POU,TYPE, CONST, PROG ...), e.g. implementing 
            //      objects following namespace convention have the namespace as path
            
            //      The function takes the static signatures only (implicit signatures are also exported, see Bug 42326)
            foreach (ISignature signature in cas.AllSignaturesFlat)
            {
                // Symbols flagged as exported during compile time are left out even when their
                // library path is empty, so only the static signatures are checked.
                if (!signature.GetFlag(SignatureFlag.ExportedDuringCompileTime) && string.IsNullOrEmpty(signature.LibraryPath))
                {
                    // A signature is only reported if its object still exists in the primary
                    // project; signatures whose object guid is not found there produce no issue.
                    if (APEnvironment.ObjectMgr.ExistsObject(APEnvironment.Engine.Projects.PrimaryProject.Handle, signature.ObjectGuid))
                    {
                        // The language model builder is created lazily, once per call, and only
                        // when the first issue is found, so a clean project never creates one.
                        if (builder == null)
                            builder = APEnvironment.LMServiceProvider.CreatorService.CreateLanguageModelBuilder() as
                                ILanguageModelBuilder11;
                        // If the builder does not implement ILanguageModelBuilder11 the cast
                        // yields null, and the issue is still added with a null position rather
                        // than being dropped.
                        ISourcePosition sourcePosition = builder?.CreateSourcePosition(
                            APEnvironment.Engine.Projects.PrimaryProject.Handle, signature.ObjectGuid, 0, 0, 0);
                        lstIssue.Add(new NotAllowedSignatureInContainerLibIssue(sourcePosition, Severity.Error, signature));
                    }
                }
            }

            // check if pool library is configured with attribute "PublishSymbols = true"
            // (#10503 - The default namespace part of the pool is not accessible in the container library)
            Guid uidPoolLibMan = GetPoolLibMan(APEnvironment.Engine.Projects.PrimaryProject.Handle);
            // Guid.Empty means no library manager object without a parent was found, so the pool
            // check is skipped entirely.
            if (uidPoolLibMan != Guid.Empty)
            {
                foreach (ILibManItem libItem in (ILibManObject)APEnvironment.ObjectMgr.GetObjectToRead(
                    APEnvironment.Engine.Projects.PrimaryProject.Handle, uidPoolLibMan).Object)
                {
                    IExtendedLibManItemAttributes2 item = libItem as IExtendedLibManItemAttributes2;
                    // A library item that does not expose the extended attributes is treated the
                    // same as one with PublishSymbolsInContainer switched off, and is reported.
                    if (item == null || !item.PublishSymbolsInContainer)
                    {
                        if (builder == null)
                            builder = APEnvironment.LMServiceProvider.CreatorService.CreateLanguageModelBuilder() as
                                ILanguageModelBuilder11;
                        ISourcePosition sourcePosition = builder?.CreateSourcePosition(
                            APEnvironment.Engine.Projects.PrimaryProject.Handle, uidPoolLibMan, 0, 0, 0);
                        lstIssue.Add(new MissingPublishSymbolsInContainerIssue(sourcePosition, Severity.Error,
                            libItem.ToString()));
                    }
                }
            }

            // An empty result is returned as null, not as an empty list; callers must check for
            // null before enumerating.
            if (lstIssue.Count > 0)
                return lstIssue;
            return null;
        }

        /// <summary>
        /// Returns the first library manager object whose parent guid is empty, taken in the order
        /// GetAllObjects yields them. If several top-level ones exist, only that first one is used.
        /// </summary>
        private static Guid GetPoolLibMan(int nProjectHandle)
        {
            foreach (Guid uidObject in APEnvironment.ObjectMgr.GetAllObjects(nProjectHandle))
            {
                IMetaObjectStub stub = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, uidObject);
                if (!typeof(ILibManObject).IsAssignableFrom(stub.ObjectType))
                    continue;
                if (stub.ParentObjectGuid == Guid.Empty)
                    return uidObject;
            }
            return Guid.Empty;
        }
        #endregion

        #region ICompiledLibraryCreator Members

        /// <summary>
        /// Returns the file extensions of the available compiled library format of a given project.
        /// </summary>
        /// <param name="nProjectHandle">Handle to the given project.</param>
        /// <returns>The file extension of the compiled library.</returns>
        public string GetCompiledLibraryFileExtension(int nProjectHandle)
        {
            return Singleton.GetCompiledLibraryFileExtension(nProjectHandle);
        }

        /// <summary>
        /// Gets the available compiled library formats of a given project.
        /// </summary>
        /// <param name="nProjectHandle">Handle to the given project.</param>
        /// <param name="defaultFormat">Contains the default format upon return.</param>
        public IEnumerable<ICompiledLibraryFormat> GetCompiledLibraryFormats(int nProjectHandle, out ICompiledLibraryFormat defaultFormat)
        {
            return Singleton.GetCompiledLibraryFormats(nProjectHandle, out defaultFormat);
        }

        #endregion ICompiledLibraryCreator Members

        #region ICompiledLibraryCreator2 Members

        /// <summary>
        /// Checks if a signed compiled library during compile time will be stored in the new format.
        /// </summary>
        /// <param name="nProjectHandle">Handle to the primary project.</param>
        /// <returns><see langword="true"/> if a signed compiled library will be written in the new format, otherwise <see langword="false"/>.</returns>
        public bool IsSignedCompiledLibraryInNewFormat(int nProjectHandle)
        {
            // The second argument is passed as null; only the project handle is given.
            return UnderlyingManagedLibraryManager.IsSignedCompiledLibraryInNewFormat(nProjectHandle, null);
        }

        #endregion ICompiledLibraryCreator2 Members

        #region Private methods
        internal static bool StaticIsCompiledLibraryPath(string path) {
            string pathExt = Path.GetExtension(path);
            // Path.GetExtension keeps the leading dot, so a dot is put before each known
            // extension. The match ignores case, so "LIB.Compiled-Library" counts as compiled.
            return COMPILED_LIB_EXTENSIONS.Any(ext => string.Equals(pathExt, "." + ext, StringComparison.OrdinalIgnoreCase));
        }
        internal static bool StaticIsLibraryPath(string path) {
            string pathExt = Path.GetExtension(path);
            // The same test as above, but the source extension "library" is included too. A path
            // with no extension never matches.
            return ALL_LIB_EXTENSIONS.Any(ext => string.Equals(pathExt, "." + ext, StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>
        /// Determines if a given path is a compiled library path or not.
        /// </summary>
        /// <param name="path">File path</param>
        /// <returns><see langword="true"/> if the path denotes a compiled library in any of the known formats, <see langword="false"/> otherwise.</returns>
        public bool IsCompiledLibraryPath(string path) {
            return StaticIsCompiledLibraryPath(path);
        }
        /// <summary>
        /// Determines if a given path is a library path or not, regardless of whether it is compiled or uncompiled.
        /// </summary>
        /// <param name="path">File path</param>
        /// <returns><see langword="true"/> if the path denotes a library in any of the known compiled or uncompiled formats, <see langword="false"/> otherwise.</returns>
        public bool IsLibraryPath(string path) {
            return StaticIsLibraryPath(path);
        }

        internal static void SetLastSignedLibraryVerificationState(AuthZipArchive zipArchive)
        {
            // The shared state is only overwritten when the archive has a verification state;
            // otherwise the previous value is kept.
            if (zipArchive?.VerificationState != null)
                LastSignedLibraryVerificationState = zipArchive.VerificationState.State;
        }

        internal static AuthZipArchive CreateAuthZipArchiveToRead(AuthFileStream afs)
        {
            // The current shared state is handed to the new archive, and the archive's result is
            // written back at once, so several loads in one operation add up in one value.
            AuthZipArchive res = new AuthZipArchive(afs, ZipArchiveMode.Read, true, null, false, LastSignedLibraryVerificationState);
            SetLastSignedLibraryVerificationState(res);
            return res;
        }
        #endregion private methods

        #region IManagedLibraryManager6 Members

        public IRepositoryConsistencyChecker GetRepositoryConsistencyChecker()
        {
            return Singleton.GetRepositoryConsistencyChecker();
        }

        #endregion IManagedLibraryManager6 Members
    }

	#region LibManIssue
	/// <summary>
	/// Base class for the issues reported by this plug-in; position and severity are fixed when it
	/// is created.
	/// </summary>
	internal abstract class LibManIssue : IExternalPluginFoundIssue
	{
		ISourcePosition _position;
		Severity _severity;
		internal LibManIssue(ISourcePosition position, Severity severity)
		{
			_position = position;
			_severity = severity;
		}
		#region IExternalPluginFoundIssue Members

		public ISourcePosition Position => _position;

        public Severity Severity => _severity;

        #endregion
	}
	#endregion

	#region NotAllowedSignatureInContainerLibIssue
	internal sealed class NotAllowedSignatureInContainerLibIssue : LibManIssue, INotAllowedSignatureInContainerLibIssue
	{
		ISignature _signature;
		internal NotAllowedSignatureInContainerLibIssue (ISourcePosition position, Severity severity, ISignature signature) : base(position,severity)
		{
			_signature = signature;
		}
		#region INotAllowedSignatureInContainerLibIssue Members
		public ISignature Signature
		{
			get { return _signature; }
		}
		#endregion
	}
	#endregion

    #region MissingPublishSymbolsInContainerIssue

    internal sealed class MissingPublishSymbolsInContainerIssue : LibManIssue, IMissingPublishSymbolsInContainerIssue
    {
        string _stLibrary;
        internal MissingPublishSymbolsInContainerIssue(ISourcePosition position, Severity severity, string stLibrary) 
            : base(position, severity)
        {
            _stLibrary = stLibrary;
        }
        #region IMissingPublishSymbolsInContainerIssue Members
        public string Library
        {
            get { return _stLibrary; }
        }
        #endregion
    }
    #endregion

    #region NamespaceConflictIssue

    internal sealed class NamespaceConflictIssue : LibManIssue, INamespaceConflictIssue
    {
        string _stNamespace;
        string _stLibrary;
        internal NamespaceConflictIssue(ISourcePosition position, Severity severity, string stNamespace, string stLibrary) 
            : base(position, severity)
        {
            _stNamespace = stNamespace;
            _stLibrary = stLibrary;
        }
        #region INamespaceConflictIssue Members

        public string Namespace
        {
            get { return _stNamespace; }
        }

        public string Library
        {
            get { return _stLibrary; }
        }

        #endregion
    }

    #endregion NamespaceConflictIssue

    /// <summary>
    /// Two definitions are equal when both the library name and the position match.
    /// </summary>
    class NamespaceDefinition
    {
        public string LibraryName { get; set; }

        public ISourcePosition Position { get; set; }

        public override int GetHashCode()
        {
            int nHash1 = (LibraryName != null ? LibraryName.GetHashCode() : 0);
            int nHash2 = (Position != null ? Position.GetHashCode() : 0);
            // The two hashes are multiplied by different factors before the XOR, so swapping the
            // name and position hashes gives a different result. For example, 1 and 2 give 11 ^ 26
            // = 17.
            return (nHash1 * 11) ^ (nHash2 * 13);
        }

        public override bool Equals(object obj)
        {
            NamespaceDefinition nsDef = obj as NamespaceDefinition;
            if (nsDef == null)
                return false;
            // Positions are compared with ==, which compares references for this interface type,
            // while GetHashCode uses the position's own hash. Two distinct position objects
            // describing the same place are not equal.
            return nsDef.LibraryName == LibraryName && nsDef.Position == Position;
        }
    }
}
