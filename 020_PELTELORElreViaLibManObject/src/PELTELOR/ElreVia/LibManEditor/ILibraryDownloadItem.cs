namespace PELTELOR.ElreVia.LibManEditor
{
	using PELTELOR.ElreVia.LibManObject;

	/// <summary>
	/// A missing library to be downloaded and installed.
	/// </summary>
	public interface ILibraryDownloadItem
	{
		string Title { get; set; }

		/// <summary>
		/// The version, or "*" for the newest one.
		/// </summary>
		string Version { get; set; }

		string Company { get; set; }

		ELibraryDownloadState DownloadState { get; set; }

		/// <summary>
		/// The places the library may be downloaded from, tried in order.
		/// </summary>
		ILibraryDownloadInfo[] DownloadInfo { get; set; }

		/// <summary>
		/// The installed library once the download is done.
		/// </summary>
		IManagedLibrary Library { get; set; }
	}
}
