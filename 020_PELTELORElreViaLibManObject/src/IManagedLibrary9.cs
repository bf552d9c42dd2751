namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.Collections.Generic;
	using System.Security.Cryptography.X509Certificates;

	public interface IManagedLibrary9 : IManagedLibrary6
	{
		IEnumerable<X509Certificate2> AdditionalCertificates { get; }

		bool IsCertificateExpired { get; }

		void SetCertificateExpired(bool bValue);

		bool SupportsTimestamping { get; }

		DateTime Timestamp { get; }

		X509Certificate2 TSACertificate { get; }

		/// <summary>
		/// True if the library could only be loaded in part.
		/// </summary>
		bool Incomplete { get; }

		ESignedLibraryVerificationStates VerificationState { get; }
	}
}
