namespace PELTELOR.ElreVia.LibManEditor
{
	using System;
	using System.IO;
	using PELTELOR.ElreVia.Core.Components;

	/// <summary>
	/// Stand-in for the library store that the IDE asks for downloads: the folder (or file:// URL)
	/// that the environment variable ELREVIA_LIBRARY_DOWNLOAD_URL names, laid out as
	/// Company/Title/Version/ with an "index" file naming the library file (and Company/Title/index
	/// naming the versions, for the version "*"). No location without the variable: there is no network.
	/// </summary>
	[TypeGuid("{5A8D3E6F-2C41-4B7A-9E15-D0F3A62B8C47}")]
	public class StandInLibraryDownloadUrlProvider : ILibraryDownloadUrlProvider
	{
		internal const string URL_VARIABLE = "ELREVIA_LIBRARY_DOWNLOAD_URL";

		public ILibraryDownloadInfo[] GetDownloadInfos(string stTitle, string stVersion, string stCompany)
		{
			string stRoot = Environment.GetEnvironmentVariable(URL_VARIABLE);
			if (string.IsNullOrEmpty(stRoot) || string.IsNullOrEmpty(stTitle))
				return new ILibraryDownloadInfo[0];
			var root = new Uri(stRoot.TrimEnd('/', Path.DirectorySeparatorChar) + "/");
			string stPath = Uri.EscapeDataString(stCompany ?? string.Empty) + "/" + Uri.EscapeDataString(stTitle)
				+ (stVersion == "*" || string.IsNullOrEmpty(stVersion) ? string.Empty : "/" + Uri.EscapeDataString(stVersion));
			return new ILibraryDownloadInfo[] { new LibraryDownloadInfo(new Uri(root, stPath), LibraryType.Auto) };
		}
	}
}
