/*
 * Holds everything one documentation creation run needs in a single object, filled once through
 * the constructor.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using PELTELOR.ElreVia.Core;

	/// <summary>
	/// What the creation of one library documentation needs.
	/// </summary>
	internal class DocCreationArguments
	{
		internal DocCreationArguments(string stLibraryRootPath, string stDisplayName, string stCompany, string stTitle, Version version, int nProjectHandle, IProgressCallback progressCallback, DocumentationCreationStatus status)
		{
			LibraryRootPath = stLibraryRootPath;
			DisplayName = stDisplayName;
			LibraryCompany = stCompany;
			LibraryTitle = stTitle;
			LibraryVersion = version;
			ProjectHandle = nProjectHandle;
			ProgressCallback = progressCallback;
			Status = status;
		}

		internal string LibraryRootPath { get; }

		internal string DisplayName { get; }

		internal string LibraryCompany { get; }

		internal string LibraryTitle { get; }

		internal Version LibraryVersion { get; }

		internal int ProjectHandle { get; }

		internal IProgressCallback ProgressCallback { get; }

		/// <summary>
		/// Status is the only member with a setter, so the same arguments object can be moved from
		/// CreationStarted to CreationFinished or CreationFailed.
		/// </summary>
		internal DocumentationCreationStatus Status { get; set; }
	}
}
