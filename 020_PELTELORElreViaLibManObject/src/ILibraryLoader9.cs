/*
 * Loads libraries by display name into an application's library manager in a project, as regular
 * or placeholder libraries, and lists the libraries one references.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System;

	/// <summary>
	/// Loads libraries into library managers, as other plug-ins use it.
	/// </summary>
	public interface ILibraryLoader9
	{
		bool ParseDisplayName(string stDisplayName, out string stTitle, out string stVersion, out string stCompany);

		string[] GetReferencedLibraries(int nProjectHandle, Guid applicationGuid, string stTitle, string stCompany);

		string LoadLibrary(string stDisplayName, int nProjectHandle, Guid applicationGuid, bool bSystemLibrary);

		string LoadPlaceholderLibrary(string stPlaceholderName, string stDefaultResolution, int nProjectHandle, Guid applicationGuid, Guid resolverGuid, bool bSystemLibrary);
	}
}
