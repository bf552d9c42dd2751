/*
 * Looks up a library's documentation as a URI by display name and object id, either creating it on
 * request with progress or only trying, and raises an event once one was created.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using PELTELOR.ElreVia.Core;

	/// <summary>
	/// Finds and creates the documentation of libraries.
	/// </summary>
	public interface ILibraryDocumentationProvider
	{
		Uri GetLibraryDocumentation(string stDisplayName, Guid objectGuid, bool bForceCreate, IProgressCallback progressCallback);

		Uri TryGetLibraryDocumentation(string stDisplayName, Guid objectGuid, out bool bManifestFound, out Version version);

		event EventHandler<LibraryDocumentationEventArgs> DocumentationCreated;
	}
}
