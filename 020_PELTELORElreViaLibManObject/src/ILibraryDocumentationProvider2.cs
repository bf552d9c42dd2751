/*
 * Adds a lookup that reports no version, and per display name the documentation's extensions and
 * base path.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.Collections.Generic;

	public interface ILibraryDocumentationProvider2 : ILibraryDocumentationProvider
	{
		Uri TryGetLibraryDocumentationSpecificVersion(string stDisplayName, Guid objectGuid, out bool bManifestFound);

		IDictionary<string, ILibDocExtension> GetExtensions(string stDisplayName);

		string GetBasePath(string stDisplayName);
	}
}
