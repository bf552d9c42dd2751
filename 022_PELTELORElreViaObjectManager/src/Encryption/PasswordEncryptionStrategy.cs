using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using PELTELOR.ElreVia.Core.Security;
using ELREVIA.ProjectFormat;

namespace PELTELOR.ElreVia.ObjectManager.Encryption
{
	/// <summary>
	/// A project file encrypted with a password.
	/// </summary>
	internal class PasswordEncryptionStrategy : IEncryptionStrategy
	{
		public PasswordEncryptionStrategy(string stPassword)
		{
			Password = stPassword;
		}

		public string Password { get; }
	}
}
