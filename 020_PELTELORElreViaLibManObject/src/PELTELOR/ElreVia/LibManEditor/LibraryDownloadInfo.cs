/*
 * Pairs a download address with the kind of library file behind it; both are fixed in the
 * constructor.
 */
namespace PELTELOR.ElreVia.LibManEditor
{
	using System;

	public class LibraryDownloadInfo : ILibraryDownloadInfo
	{
		public LibraryDownloadInfo(Uri downloadUrl, LibraryType libraryType)
		{
			DownloadUrl = downloadUrl;
			LibraryType = libraryType;
		}

		public Uri DownloadUrl { get; }

		public LibraryType LibraryType { get; }
	}
}
