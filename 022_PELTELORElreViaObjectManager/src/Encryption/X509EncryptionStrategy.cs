using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using PELTELOR.ElreVia.Core.Security;
using ELREVIA.ProjectFormat;

namespace PELTELOR.ElreVia.ObjectManager.Encryption
{
	/// <summary>
	/// A project file encrypted for the certificates of a circle of trust.
	/// </summary>
	internal class X509EncryptionStrategy : IEncryptionStrategy
	{
		public X509EncryptionStrategy(IList<X509Certificate2> circleOfTrust)
		{
			CircleOfTrust = circleOfTrust;
		}

		public IList<X509Certificate2> CircleOfTrust { get; }
	}
}
