/*
 * Manages library profiles. For each placeholder name it keeps resolutions keyed by compiler
 * version range, in two separate tables for normal and default resolutions, plus a blacklist of
 * display names. Initialize fills these lazily by reading and merging the profile stream of every
 * repository that offers one. Resolve picks the entry whose range contains the compiler version in
 * use. Import reads an XML profile, merges it into memory through an optional overwrite handler,
 * then writes the whole state back to every repository. Export writes the same XML format that
 * LoadProfile reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.LibManObject
{
	internal class LibraryProfileManager : ILibraryProfileManager3
	{
		/// <summary>
		/// Placeholder name to range to entry, for normal resolutions; null until Initialize runs.
		/// </summary>
		private LDictionary<string, LDictionary<ICompilerVersionRange, ILibraryProfileEntry>> _entries;
		/// <summary>
		/// Same layout as _entries, but for default resolutions.
		/// </summary>
		private LDictionary<string, LDictionary<ICompilerVersionRange, ILibraryProfileEntry>> _defaultResolutionEntries;
		private ILibraryProfileBlacklist _blacklist;

		public ILibraryProfileEntry Resolve(string stPlaceholderName)
		{
            return Resolve(stPlaceholderName, false);
		}

        public ILibraryProfileEntry Resolve(string placeholderName, bool defaultResolution)
        {
            if (placeholderName == null) return null;
            // Initialize rebuilds both tables and the blacklist together, not just the table asked
            // for.
            if (GetEntryTable(defaultResolution) == null)
                Initialize();

            GetEntryTable(defaultResolution).TryGetValue(placeholderName, out LDictionary<ICompilerVersionRange, ILibraryProfileEntry> dict);
            if (dict == null) return null;

            return ResolveByCompilerVersion(dict);
        }

		/// <summary>
		/// Among entries whose range contains the current compiler version, returns the one with
		/// the highest lower bound, or null if none matches. Example: with version 3.5.10 and
		/// ranges 3.5.0–3.5.20 and 3.5.5–3.5.15, the second wins because 3.5.5 &gt; 3.5.0. The
		/// comparison is strict, so for equal lower bounds the first one enumerated is kept.
		/// </summary>
		private static ILibraryProfileEntry ResolveByCompilerVersion(LDictionary<ICompilerVersionRange, ILibraryProfileEntry> dict)
		{
            Version compilerVersion = APEnvironment.CompilerVersionMgr.CompilerVersionToUse();
			
			Version maxVersion = null;
			ILibraryProfileEntry maxVersionEntry = null;
            foreach (KeyValuePair<ICompilerVersionRange, ILibraryProfileEntry> kvp in dict)
			{
				if (kvp.Key.FromVersion <= compilerVersion && compilerVersion <= kvp.Key.ToVersion)
				{
					if (maxVersion == null || kvp.Key.FromVersion > maxVersion)
					{
						maxVersion = kvp.Key.FromVersion;
                        maxVersionEntry = kvp.Value;
					}
				}
			}
            return maxVersionEntry;
		}

		public ILibraryProfileEntry[] GetEntries()
		{
			// This overload also reloads when the normal table exists but is empty. That rebuilds
			// all state from the repositories.
			if (_entries == null || !_entries.Any())
				Initialize();
			
            return GetEntries(false);
		}

        public ILibraryProfileEntry[] GetEntries(bool defaultResolution)
        {
            if (GetEntryTable(defaultResolution) == null)
                Initialize();
            
            // Flattens every range of every placeholder into one array.
            LList<ILibraryProfileEntry> list = new LList<ILibraryProfileEntry>();
            foreach (LDictionary<ICompilerVersionRange, ILibraryProfileEntry> value in GetEntryTable(defaultResolution).Values)
            {
                list.AddRange(value.Values);
            }

            return list.ToArray();
        }

		public ILibraryProfileEntry[] GetEntries(string stPlaceholderName)
		{
			return GetEntries(stPlaceholderName, false);
		}
		
		public ILibraryProfileEntry[] GetEntries(string placeholderName, bool defaultResolution)
		{
			if (placeholderName == null)
				throw new ArgumentNullException("stPlaceholderName");
			
			if (GetEntryTable(defaultResolution) == null)
				Initialize();
			
			LList<ILibraryProfileEntry> list = new LList<ILibraryProfileEntry>();
			GetEntryTable(defaultResolution).TryGetValue(placeholderName, out LDictionary<ICompilerVersionRange, ILibraryProfileEntry> dict);
			if (dict != null) 
				list.AddRange(dict.Values);

			return list.ToArray();
		}
		
		public ILibraryProfileEntry GetEntry(string stPlaceholderName, Version compilerVersion)
		{
			return null;
		}

		public void SetEntry(string stPlaceholderName, Version compilerVersion, string stResolution, string stGroupName)
		{
		}

		/// <summary>
		/// The blacklist read from the stream is merged and saved, but not returned here.
		/// </summary>
		public ILibraryProfileEntry[] Import(Stream stream, LibraryProfileImportOverwriteHandler overwriteHandler)
		{
			Import(stream, overwriteHandler, out var entries, out _);
			return entries;
		}

		public void Export(Stream stream, IEnumerable<ILibraryProfileEntry> entries)
		{
			Export(stream, entries, null);
		}

        /// <summary>
        /// Writes the full in-memory state (both tables and the blacklist) to each repository that
        /// supports profile streams. A failure on one repository is swallowed, so the others are
        /// still written.
        /// </summary>
        private void Save()
		{
            foreach (IManagedLibraryRepository repository in APEnvironment.ManagedLibraryMgr.GetAllRepositories())
            {
	            if (!(repository is IManagedLibraryRepository3 repo)) continue;
	            try
	            {
	                using (Stream s = repo.CreateLibraryProfileStream())
	                {
		                Export(s, GetEntries(false), GetEntries(true), Blacklist);
	                }
	            }
	            catch
	            {
		            // ignore
	            }
            }
        }

        /// <summary>
        /// Reads the profile XML. Only direct child elements of the root count: "Resolution" and
        /// "DefaultResolution" become entries in separate arrays, and "BlacklistEntry" adds a
        /// blacklist name. A null or zero-length stream yields empty arrays and an empty blacklist.
        /// </summary>
        private static void LoadProfile(Stream stream, out ILibraryProfileEntry[] entries, out ILibraryProfileEntry[] defaultResolutionEntries, out ILibraryProfileBlacklist blacklist)
        {
            LList<ILibraryProfileEntry> list = new LList<ILibraryProfileEntry>();
            LList<ILibraryProfileEntry> defaultResolutions = new LList<ILibraryProfileEntry>();
            blacklist = new LibraryProfileBlacklist();
            
            if (stream != null && stream.Length > 0)
            {
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, external resources referenced by the document are not fetched.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(stream);

                foreach (XmlNode childNode in xmlDocument.DocumentElement.ChildNodes)
                {
                    if (!(childNode is XmlElement node)) continue;

                    if (node.Name == "Resolution" || node.Name == "DefaultResolution")
                    {
                        string stPlaceholderName = node.GetAttribute("PlaceholderName");
                        string stCompilerVersionRange = node.GetAttribute("CompilerVersion");
                        string stGroupName = node.GetAttribute("GroupName");
                        // The element text is the resolution; missing attributes come back as
                        // empty strings from GetAttribute.
                        string stResolution = node.InnerText;

                        CompilerVersionRange compilerVersionRange;
                        try
                        {
                            compilerVersionRange = new CompilerVersionRange(stCompilerVersionRange);
                        }
                        catch
                        {
                            // An entry whose CompilerVersion attribute cannot be parsed into a
                            // range is dropped silently; the rest of the file still loads.
                            continue;
                        }

                        LibraryProfileEntry entry = new LibraryProfileEntry(stPlaceholderName, stResolution, compilerVersionRange, stGroupName);
                        if (node.Name == "Resolution")
                            list.Add(entry);
                        else
                            defaultResolutions.Add(entry);
                    }
                    else if (node.Name == "BlacklistEntry")
                    {
                        string stEntry = node.InnerText;
                        // Blank or whitespace-only names are skipped. Others are stored untrimmed.
                        if (stEntry.Trim().Length > 0)
                            blacklist.Add(stEntry);
                    }
                }
            }

            entries = list.ToArray();
            defaultResolutionEntries = defaultResolutions.ToArray();
        }

		/// <summary>
		/// Merges entries into the chosen table, creating the placeholder's dictionary when needed.
		/// An entry replaces any existing one under the same placeholder and range key. Only when
		/// both are present, the resolution or group differs, and a handler is given, the handler
		/// decides; false keeps the existing entry. Returns just the entries that were stored.
		/// </summary>
		private ILibraryProfileEntry[] MergeEntries(ILibraryProfileEntry[] entries, bool defaultResolutions, LibraryProfileImportOverwriteHandler2 overwriteHandler)
        {
            LList<ILibraryProfileEntry> merged = new LList<ILibraryProfileEntry>();
            if (entries != null && entries.Length > 0)
            {
                foreach (ILibraryProfileEntry entry in entries)
                {
                    GetEntryTable(defaultResolutions).TryGetValue(entry.PlaceholderName, out LDictionary<ICompilerVersionRange, ILibraryProfileEntry> dict);
                    if (dict == null)
                    {
                        dict = new LDictionary<ICompilerVersionRange, ILibraryProfileEntry>();
                        GetEntryTable(defaultResolutions)[entry.PlaceholderName] = dict;
                    }

                    ICompilerVersionRange range;
                    // Entries without a range are keyed by a range built from their single
                    // CompilerVersion, with null as the second bound.
                    if (entry is ILibraryProfileEntry2 entry2)
                    {
                        range = entry2.CompilerVersionRange;
                    }
                    else 
                    {
                        range = new CompilerVersionRange(entry.CompilerVersion, null);    
                    }
                    
                    dict.TryGetValue(range, out var existingEntry);
                    
                    // Entries that differ only in other ways, or arrive with no handler, overwrite
                    // without asking.
                    if (existingEntry != null &&
                        (existingEntry.Resolution != entry.Resolution || existingEntry.GroupName != entry.GroupName) &&
                        overwriteHandler != null)
                    {
                        if (!overwriteHandler(existingEntry, entry, defaultResolutions))
                            continue;
                    }

                    dict[range] = entry;
                    merged.Add(entry);
                }
            }

            return merged.ToArray();
        }

        /// <summary>
        /// Adds to the current blacklist, so names are only ever added here, never removed.
        /// </summary>
        private void MergeBlacklist(ILibraryProfileBlacklist blacklist)
        {
            if (blacklist != null)
            {
                foreach (string entry in blacklist.GetEntries())
                {
                    _blacklist.Add(entry);
                }
            }
        }
        
        public ILibraryProfileBlacklist Blacklist
        {
            get
            {
                // Any of the three fields being null means Initialize has not run.
                if (_blacklist == null)
                    Initialize();
                return _blacklist;
            }
        }

        /// <summary>
        /// Merges only normal resolutions: DefaultResolution elements in the stream are read and
        /// discarded. The older handler is wrapped so it ignores the default-resolution flag.
        /// Initialize runs first, so imported entries are merged on top of the repository state
        /// before Save writes everything back.
        /// </summary>
        public void Import(Stream stream, LibraryProfileImportOverwriteHandler overwriteHandler, out ILibraryProfileEntry[] entries, out ILibraryProfileBlacklist blacklist)
        {
            if (GetEntryTable(false) == null || _blacklist == null)
                Initialize();

            LoadProfile(stream, out var list, out _, out blacklist);

            LibraryProfileImportOverwriteHandler2 overwriteHandler2 = null;
            if (overwriteHandler != null)
            {
                overwriteHandler2 = (existingEntry, newEntry, defaultResolution) =>
                    overwriteHandler(existingEntry, newEntry);
            }

            entries = MergeEntries(list, false, overwriteHandler2);
            MergeBlacklist(blacklist);

            Save();
        }

        public void Import(Stream stream, LibraryProfileImportOverwriteHandler2 overwriteHandler, out ILibraryProfileEntry[] entries, out ILibraryProfileEntry[] defaultResolutionEntries, out ILibraryProfileBlacklist blacklist)
        {
            if (GetEntryTable(false) == null || GetEntryTable(true) == null || _blacklist == null)
                Initialize();
            
            // Normal entries are merged before default ones, and each set goes into its own table,
            // so the same placeholder can appear in both.
            LoadProfile(stream, out var list, out var defaultResolutions, out blacklist);
            entries = MergeEntries(list, false, overwriteHandler);
            defaultResolutionEntries = MergeEntries(defaultResolutions, true, overwriteHandler);
            MergeBlacklist(blacklist);

            Save();
        }

		/// <summary>
		/// Writes no DefaultResolution elements.
		/// </summary>
		public void Export(Stream stream, IEnumerable<ILibraryProfileEntry> entries, ILibraryProfileBlacklist blacklist)
		{
            Export(stream, entries, new ILibraryProfileEntry[0], blacklist);
        }

        /// <summary>
        /// Builds the whole document in memory, then writes its bytes to the stream in one call. If
        /// serialization throws, the stream receives nothing. The stream is written to but not
        /// closed. A null blacklist writes no BlacklistEntry elements.
        /// </summary>
        public void Export(Stream stream, IEnumerable<ILibraryProfileEntry> entries, IEnumerable<ILibraryProfileEntry> defaultResolutionEntries, ILibraryProfileBlacklist blacklist)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            if (entries == null)
                throw new ArgumentNullException("entries");
            if (defaultResolutionEntries == null)
                throw new ArgumentNullException("defaultResolutionEntries");
            
            using (ChunkedMemoryStream ms = new ChunkedMemoryStream())
			{
				byte[] buffer;
				using (XmlTextWriter xmlTextWriter = new XmlTextWriter(ms, System.Text.Encoding.UTF8))
				{
					xmlTextWriter.Formatting = Formatting.Indented;
					xmlTextWriter.WriteStartDocument();
					xmlTextWriter.WriteStartElement("LibraryProfile");
					foreach (ILibraryProfileEntry entry in entries)
					{
						xmlTextWriter.WriteStartElement("Resolution");
						xmlTextWriter.WriteAttributeString("PlaceholderName", entry.PlaceholderName);
						// The range is written only when its text is not blank. For entries with a
						// single version, null or MIN_VERSION is left out as well.
						if (entry is ILibraryProfileEntry2 entry2)
						{
							String stRange = entry2.CompilerVersionRange.ToString();
							if (!String.IsNullOrWhiteSpace(stRange))
								xmlTextWriter.WriteAttributeString("CompilerVersion", stRange);
						}
						else if (entry.CompilerVersion != null && !Equals(entry.CompilerVersion, CompilerVersionRange.MIN_VERSION))
						{
							xmlTextWriter.WriteAttributeString("CompilerVersion", entry.CompilerVersion.ToString());
						}

						if (!String.IsNullOrEmpty(entry.GroupName))
							xmlTextWriter.WriteAttributeString("GroupName", entry.GroupName);
						xmlTextWriter.WriteString(entry.Resolution);
						xmlTextWriter.WriteEndElement();
					}
					
					foreach (ILibraryProfileEntry entry in defaultResolutionEntries)
					{
						xmlTextWriter.WriteStartElement("DefaultResolution");
						xmlTextWriter.WriteAttributeString("PlaceholderName", entry.PlaceholderName);
						if (entry is ILibraryProfileEntry2 entry2)
						{
							String stRange = entry2.CompilerVersionRange.ToString();
							if (!String.IsNullOrWhiteSpace(stRange))
								xmlTextWriter.WriteAttributeString("CompilerVersion", stRange);
						}
						else if (entry.CompilerVersion != null && !Equals(entry.CompilerVersion, CompilerVersionRange.MIN_VERSION))
						{
							xmlTextWriter.WriteAttributeString("CompilerVersion", entry.CompilerVersion.ToString());
						}

						if (!String.IsNullOrEmpty(entry.GroupName))
							xmlTextWriter.WriteAttributeString("GroupName", entry.GroupName);
						xmlTextWriter.WriteString(entry.Resolution);
						xmlTextWriter.WriteEndElement();
					}

                    if (blacklist != null)
                    {
                        foreach (string entry in blacklist.GetEntries())
                        {
                            xmlTextWriter.WriteStartElement("BlacklistEntry");
                            xmlTextWriter.WriteString(entry);
                            xmlTextWriter.WriteEndElement();
                        }
                    }

					xmlTextWriter.WriteEndElement();
					xmlTextWriter.WriteEndDocument();
				}
				// The writer is disposed before this point, so the root element is closed and the
				// buffer holds the complete document.
				buffer = ms.ToArray();
				stream.Write(buffer, 0, buffer.Length);
			}
		}

		/// <summary>
		/// Replaces all three structures with fresh empty ones, discarding unsaved state. It then
		/// merges each repository's profile in turn without a handler, so a later repository
		/// overwrites earlier entries with the same placeholder and range. A repository whose
		/// profile cannot be opened or parsed adds nothing, and loading continues with the next
		/// one.
		/// </summary>
		private void Initialize()
		{
			_entries = new LDictionary<string, LDictionary<ICompilerVersionRange, ILibraryProfileEntry>>();
            _defaultResolutionEntries = new LDictionary<string, LDictionary<ICompilerVersionRange, ILibraryProfileEntry>>();
            _blacklist = new LibraryProfileBlacklist();

            foreach (IManagedLibraryRepository repository in APEnvironment.ManagedLibraryMgr.GetAllRepositories())
			{
				if (!(repository is IManagedLibraryRepository3 repo)) continue;
				try
				{
					using (Stream s = repo.OpenLibraryProfileStream())
					{
						LoadProfile(s, out var list, out var defaultResolutions, out var blacklist);
						MergeEntries(list, false, null);
                        MergeEntries(defaultResolutions, true, null);
						MergeBlacklist(blacklist);
					}
				}
				catch
				{
					// ignore
				}
			}
		}

        /// <summary>
        /// True selects the default-resolution table, false the normal one; either may be null
        /// before Initialize.
        /// </summary>
        private LDictionary<string, LDictionary<ICompilerVersionRange, ILibraryProfileEntry>> GetEntryTable(bool defaultResolution)
        {
            return defaultResolution ? this._defaultResolutionEntries : this._entries;
        }
	}
}
