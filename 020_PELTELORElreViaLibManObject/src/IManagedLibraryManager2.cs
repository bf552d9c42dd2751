/*
 * Adds saving the primary project as a compiled library. Overloads take a signature thumbprint and
 * timestamping server, a profile and archive reporter, or those plus an RSA strong name. It also
 * adds creating and loading strong-name files and getting their public key tokens.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System.Security.Cryptography;
	using PELTELOR.ElreVia.Core;
	using PELTELOR.ElreVia.Core.Components;

	public interface IManagedLibraryManager2 : IManagedLibraryManager
	{
		void SavePrimaryProjectAsCompiledLibrary(string stPath);

		void SavePrimaryProjectAsCompiledLibraryInLegacyFormat(string stPath);

		void SavePrimaryProjectAsCompiledLibrary(string stPath, string stSignatureThumbprint, string stTimestampingServerUrl);

		void SavePrimaryProjectAsCompiledLibrary(string stPath, Profile profile, IArchiveReporter reporter);

		void SavePrimaryProjectAsCompiledLibrary(string stPath, Profile profile, IArchiveReporter reporter, RSA strongName);

		void CreateStrongNameFile(string path);

		RSA LoadStrongNameFile(string path);

		string GetPublicKeyToken(RSA strongName);
	}
}
