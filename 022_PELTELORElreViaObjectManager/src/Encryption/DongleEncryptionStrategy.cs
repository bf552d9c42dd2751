using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using PELTELOR.ElreVia.Core.Security;
using ELREVIA.ProjectFormat;

namespace PELTELOR.ElreVia.ObjectManager.Encryption
{
	/// <summary>
	/// A project file encrypted with the secret of a dongle.
	/// </summary>
	internal class DongleEncryptionStrategy : IEncryptionStrategy
	{
		public DongleEncryptionStrategy(IDongleEncryption dongle)
		{
			Dongle = dongle;
		}

		public IDongleEncryption Dongle { get; }
	}
}
