namespace PELTELOR.ElreVia.LibManObject
{
	using System;

	/// <summary>
	/// Verification states of a signed library.
	/// </summary>
	[Flags]
	public enum ESignedLibraryVerificationStates
	{
		None = 0,
		CertificateExpired = 1,
		CertificateDoesNotMatch = 2,
		CertificateInvalid = 4,
		RevocationStatusUnknown = 8,
		RevocationStatusUnknownDueToOfflineRetrieval = 16
	}
}
