namespace PELTELOR.ElreVia.LibManEditor
{
	using PELTELOR.ElreVia.Core;

	/// <summary>
	/// Downloads and installs missing libraries.
	/// </summary>
	public interface ILibraryDownloadManager
	{
		void Download(ILibraryDownloadItem[] items, IProgressCallback cb);
	}
}
