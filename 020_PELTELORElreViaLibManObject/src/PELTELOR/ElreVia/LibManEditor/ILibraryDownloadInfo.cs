namespace PELTELOR.ElreVia.LibManEditor
{
	using System;

	/// <summary>
	/// Where a library can be downloaded.
	/// </summary>
	public interface ILibraryDownloadInfo
	{
		Uri DownloadUrl { get; }

		LibraryType LibraryType { get; }
	}
}
