/*
 * Declares the library manager: an ordered, index-addressed list of repositories that can be
 * inserted, moved and removed, the libraries installed in each, and lookups by display name across
 * them. It also holds placeholder mapping sources and targets, library categories, consistency
 * checks, the library profile and events for installs and uninstalls.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using PELTELOR.ElreVia.Core;
	using PELTELOR.ElreVia.Core.Components;
	using PELTELOR.ElreVia.Core.Objects;

	/// <summary>
	/// The managed library manager: repositories and the libraries installed in them.
	/// </summary>
	public interface IManagedLibraryManager
	{
		string[] GetLibraryMappingSources();

		bool GetLibraryMappingTarget(string stMappingSource, out string stMappingTarget);

		void SetLibraryMappingTarget(string stMappingSource, string stMappingTarget);

		void RemoveLibraryMappingTarget(string stMappingSource);

		ILibraryCategory GetLibraryCategory(Guid categoryId);

		ILibraryCategory[] GetAllLibraryCategories(bool bTopLevelOnly);

		int RepositoryCount { get; }

		IManagedLibraryRepository GetRepository(int nIndex);

		IManagedLibraryRepository[] GetAllRepositories();

		int FindRepository(IManagedLibraryRepository repos);

		/// <summary>
		/// Three insert forms return the new repository: a plain one, a system one, and a virtual
		/// one that takes no root folder.
		/// </summary>
		IManagedLibraryRepository InsertRepository(int nIndex, string stRootFolder, string stName);

		void InsertRepository(int nIndex, IManagedLibraryRepository repos);

		IManagedLibraryRepository InsertSystemRepository(int nIndex, string stRootFolder, string stName);

		IVirtualManagedLibraryRepository InsertVirtualRepository(int nIndex, string stName);

		void RemoveRepository(IManagedLibraryRepository repos, bool bDestroy);

		void MoveRepository(IManagedLibraryRepository repos, int nNewIndex);

		int GetLibraryCount(IManagedLibraryRepository repos);

		IManagedLibrary GetLibrary(IManagedLibraryRepository repos, string stDisplayName);

		IManagedLibrary[] GetAllLibraries(IManagedLibraryRepository repos);

		IManagedLibrary InstallLibrary(IManagedLibraryRepository repos, string stPath, bool bOverwrite);

		IManagedLibrary InstallVirtualLibrary(IVirtualManagedLibraryRepository repos, IProjectSource source);

		void UninstallLibrary(IManagedLibraryRepository repos, IManagedLibrary managedLibrary);

		/// <summary>
		/// Searches across repositories and reports through repos the repository that held the
		/// match.
		/// </summary>
		IManagedLibrary FindLibrary(string stDisplayName, out IManagedLibraryRepository repos);

		IManagedLibrary[] GetAllLibraries(bool bExcludeShadowedLibs);

		string GetFilePath(IManagedLibrary managedLibrary);

		/// <summary>
		/// One form checks a repository object and the other a root folder path; each returns its
		/// messages through an out array.
		/// </summary>
		bool CheckConsistency(IManagedLibraryRepository repos, out string[] messages);

		bool CheckConsistency(string stRootFolder, out string[] messages);

		ILibraryBrowser GetLibraryBrowser(IProgressCallback callback);

		/// <summary>
		/// Acts on the blacklist that LibraryProfileMgr holds and reports progress through the
		/// callback.
		/// </summary>
		string[] MoveBlacklistLibrariesIntoQuarantine(IProgressCallback callback);

		ILibraryProfileManager LibraryProfileMgr { get; }

		event EventHandler<GlobalManagedLibraryEventArgs> Installed;

		event EventHandler<GlobalManagedLibraryEventArgs> Uninstalled;
	}
}
