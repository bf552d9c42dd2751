namespace PELTELOR.ElreVia.LibManEditor
{
	/// <summary>
	/// Tells where missing libraries can be downloaded.
	/// </summary>
	public interface ILibraryDownloadUrlProvider
	{
		/// <summary>
		/// The places the library can be downloaded from; an empty array if none.
		/// </summary>
		ILibraryDownloadInfo[] GetDownloadInfos(string stTitle, string stVersion, string stCompany);
	}
}
