/*
 * Adds signature verification for a library: a support flag, a verification check, a public key
 * token and the signing certificate.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System.Security.Cryptography.X509Certificates;

	public interface IManagedLibrary6 : IManagedLibrary5
	{
		bool SupportsVerification { get; }

		bool IsVerified();

		string PublicKeyToken();

		X509Certificate2 Certificate { get; }
	}
}
