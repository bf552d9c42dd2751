namespace PELTELOR.ElreVia.LibManEditor
{
	/// <summary>
	/// State of a library download.
	/// </summary>
	public enum ELibraryDownloadState
	{
		None,
		Started,
		Downloading,
		Downloaded,
		Installing,
		Installed,
		Cancelled,
		DownloadingFailed,
		InstallationFailed
	}
}
