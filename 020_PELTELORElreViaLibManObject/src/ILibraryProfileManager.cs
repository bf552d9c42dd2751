/*
 * Declares the library profile: entries keyed by placeholder name and compiler version,
 * single-entry lookup and setting, and stream import and export, with the blacklist carried
 * alongside.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	/// <summary>
	/// The library profile: placeholder resolutions per compiler version and the blacklist.
	/// </summary>
	public interface ILibraryProfileManager
	{
		ILibraryProfileEntry Resolve(string stPlaceholderName);

		ILibraryProfileEntry[] GetEntries();

		ILibraryProfileEntry[] GetEntries(string stPlaceholderName);

		ILibraryProfileEntry GetEntry(string stPlaceholderName, Version compilerVersion);

		void SetEntry(string stPlaceholderName, Version compilerVersion, string stResolution, string stGroupName);

		ILibraryProfileEntry[] Import(Stream stream, LibraryProfileImportOverwriteHandler overwriteHandler);

		void Export(Stream stream, IEnumerable<ILibraryProfileEntry> entries);

		ILibraryProfileBlacklist Blacklist { get; }

		/// <summary>
		/// Unlike the import that returns only entries, this one also hands back the blacklist read
		/// from the same stream.
		/// </summary>
		void Import(Stream stream, LibraryProfileImportOverwriteHandler overwriteHandler, out ILibraryProfileEntry[] entries, out ILibraryProfileBlacklist blacklist);

		void Export(Stream stream, IEnumerable<ILibraryProfileEntry> entries, ILibraryProfileBlacklist blacklist);
	}
}
