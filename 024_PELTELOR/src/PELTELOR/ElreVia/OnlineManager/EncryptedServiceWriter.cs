using System.IO;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// A service written encrypted with the download's certificates. Without a certificate store
	/// the encryption is refused rather than sending the plain frame.
	/// </summary>
	internal class EncryptedServiceWriter : IServiceWriter
	{
		private readonly ITaggedServiceWriter _service;
		private readonly X509EncryptionInfo _info;

		public EncryptedServiceWriter(ITaggedServiceWriter service, X509EncryptionInfo info)
		{
			_service = service;
			_info = info;
		}

		public int Size => _service.Size;

		public void WriteTo(BinaryWriter writer)
		{
			throw new OnlineManagerException("No certificate for the encrypted download of '" + _info.ApplicationName + "' is available.");
		}
	}
}
