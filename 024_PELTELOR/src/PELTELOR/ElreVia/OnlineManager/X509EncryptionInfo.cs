using System.Security.Cryptography.X509Certificates;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// The certificate encryption or signature of a download. No certificate store is available
	/// here, so adding the encryption tags is refused.
	/// </summary>
	internal class X509EncryptionInfo
	{
		public X509EncryptionInfo(IOnlineApplicationObject9 onlineApplicationObject, string stApplicationName)
		{
			ApplicationName = stApplicationName;
		}

		public string ApplicationName { get; }

		public X509Certificate2 CertForSigning { get; set; }

		public bool DownloadFinished { get; set; }

		public void AddEncryptionTags(ITaggedServiceWriter service)
		{
			throw new OnlineManagerException("No certificate for the encrypted download of '" + ApplicationName + "' is available.");
		}
	}
}
