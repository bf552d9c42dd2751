using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core.Online.OnlineManager;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// Walks the custom download tag providers one after the other while their tags are written
	/// into the download frames.
	/// </summary>
	internal class CustomDownloadTagState
	{
		private readonly List<ICustomDownloadTagProvider> _providers;

		public CustomDownloadTagState()
		{
			_providers = APEnvironment.CreateCustomDownloadTagProviders().ToList();
			CurrentProviderIndex = _providers.Count > 0 ? 0 : -1;
			LastSuccessfulTagIndex = -1;
		}

		public List<ICustomDownloadTagProvider> ProviderList => _providers;

		/// <summary>-1 once every provider has finished.</summary>
		public int CurrentProviderIndex { get; private set; }

		public ICustomDownloadTagProvider CurrentProvider
			=> CurrentProviderIndex >= 0 ? _providers[CurrentProviderIndex] : null;

		/// <summary>Index of the last tag the current provider wrote completely, -1 before the first.</summary>
		public int LastSuccessfulTagIndex { get; private set; }

		public bool EndOfBufferExceptionOccurred { get; set; }

		/// <summary>True when a provider asked for the tags already written; none of the providers here does.</summary>
		public bool ExistingDownloadTagsRequested => DownloadedTags != null;

		public BinaryWriter DownloadedTags { get; private set; }

		public int ServiceOffset { get; set; }

		public void TagFinished()
		{
			LastSuccessfulTagIndex++;
		}

		public void ProviderFinished()
		{
			LastSuccessfulTagIndex = -1;
			CurrentProviderIndex++;
			if (CurrentProviderIndex >= _providers.Count)
				CurrentProviderIndex = -1;
		}

		public void SetExistingDownloadTagsToCurrentProvider()
		{
		}

		public void Flush()
		{
			DownloadedTags?.Flush();
		}

		public void Close()
		{
			DownloadedTags?.Close();
			DownloadedTags = null;
		}
	}
}
