using System;
using System.Security.Cryptography.X509Certificates;
using ELREVIA.ProjectFormat;

namespace PELTELOR.ElreVia.ObjectManager
{
	/// <summary>
	/// What the verification of a project file found: no signer and no certificates for an
	/// unsigned file.
	/// </summary>
	internal class ProjectVerificationInformation : IProjectVerificationInformation
	{
		public bool IsConcurrentlyUsed => false;
		public string Name { get; set; }
		public X509Certificate2Collection Certs { get; set; }
		public DateTime TimeStampUtc { get; set; }
		public bool IsSigned => Certs != null && Certs.Count > 0;
	}
}
