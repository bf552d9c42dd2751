/*
 * Adds a defaultResolution flag to resolution and listing. It also adds import and export
 * overloads that keep default-resolution entries in a list of their own, beside ordinary entries
 * and the blacklist.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System.Collections.Generic;
	using System.IO;

	/// <summary>
	/// The library profile with default resolutions.
	/// </summary>
	public interface ILibraryProfileManager3 : ILibraryProfileManager
	{
		ILibraryProfileEntry Resolve(string placeholderName, bool defaultResolution);

		ILibraryProfileEntry[] GetEntries(bool defaultResolution);

		ILibraryProfileEntry[] GetEntries(string placeholderName, bool defaultResolution);

		/// <summary>
		/// Takes the second overwrite handler type rather than the one the base imports use.
		/// </summary>
		void Import(Stream stream, LibraryProfileImportOverwriteHandler2 overwriteHandler, out ILibraryProfileEntry[] entries, out ILibraryProfileEntry[] defaultResolutionEntries, out ILibraryProfileBlacklist blacklist);

		void Export(Stream stream, IEnumerable<ILibraryProfileEntry> entries, IEnumerable<ILibraryProfileEntry> defaultResolutionEntries, ILibraryProfileBlacklist blacklist);
	}
}
