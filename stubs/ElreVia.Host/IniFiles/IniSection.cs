// Stand-in for the IDE's ini-file section (PELTELOR.ElreVia.IniFiles).
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.IniFiles
{
    public class IniSection
    {
        private readonly List<IniSectionEntry> _entries = new List<IniSectionEntry>();

        public IniSection(string stName) { Name = stName; }

        public string Name { get; }

        internal void Add(IniSectionEntry entry) => _entries.Add(entry);

        /// <summary>The first entry with that key; null when there is none.</summary>
        public IniSectionEntry GetSectionEntry(string stKey) => _entries.FirstOrDefault(e => string.Equals(e.Key, stKey, StringComparison.OrdinalIgnoreCase));
    }
}
