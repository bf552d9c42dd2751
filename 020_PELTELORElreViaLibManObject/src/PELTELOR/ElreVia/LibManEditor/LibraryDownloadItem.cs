namespace PELTELOR.ElreVia.LibManEditor
{
	using System.Linq;
	using PELTELOR.ElreVia.Core.Components;
	using PELTELOR.ElreVia.LibManObject;

	[TypeGuid("{3C1E8B0B-5E0B-4F57-9C86-0A51B2E3A1D4}")]
	public class LibraryDownloadItem : ILibraryDownloadItem
	{
		private ILibraryDownloadInfo[] _downloadInfo;

		public string Title { get; set; }

		public string Version { get; set; }

		public string Company { get; set; }

		public ELibraryDownloadState DownloadState { get; set; }

		/// <summary>
		/// Unless set, the download infos that the registered download URL providers give.
		/// </summary>
		public ILibraryDownloadInfo[] DownloadInfo
		{
			get
			{
				if (_downloadInfo == null)
					_downloadInfo = PELTELOR.ElreVia.LibManObject.APEnvironment.LibraryDownloadUrlProviders
						.SelectMany(provider => provider.GetDownloadInfos(Title, Version, Company) ?? new ILibraryDownloadInfo[0])
						.ToArray();
				return _downloadInfo;
			}
			set { _downloadInfo = value; }
		}

		public IManagedLibrary Library { get; set; }

		/// <summary>
		/// The repository the library was installed into.
		/// </summary>
		public IManagedLibraryRepository Repository { get; set; }
	}
}
