using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using PELTELOR.ElreVia.Core.Security;
using ELREVIA.ProjectFormat;

namespace PELTELOR.ElreVia.ObjectManager.Encryption
{
	/// <summary>
	/// A project file with a checksum that detects changes made outside the program.
	/// </summary>
	internal class IntegrityCheckStrategy : IEncryptionStrategy
	{
		public static readonly IntegrityCheckStrategy Instance = new IntegrityCheckStrategy();
	}
}
