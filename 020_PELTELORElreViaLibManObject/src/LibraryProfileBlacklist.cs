/*
 * Holds a case-insensitive set of display names that can be added, removed, tested and listed.
 * Adding a name already present, or removing one that is absent, has no effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.LibManObject
{
    class LibraryProfileBlacklist : ILibraryProfileBlacklist
    {
        private HashSet<string> _set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public string[] GetEntries()
        {
            // Returns a copy, so callers cannot change the set through the array.
            string[] entries = new string[_set.Count];
            int i = 0;
            foreach (string entry in _set)
            {
                entries[i++] = entry;
            }
            return entries;
        }

        public bool Contains(string displayName)
        {
            return _set.Contains(displayName);
        }

        public void Add(string displayName)
        {
            _set.Add(displayName);
        }

        public void Remove(string displayName)
        {
            _set.Remove(displayName);
        }
    }
}
