/*
 * Decides whether the add-library browser shows a library, using a device description's filter
 * section. The constructor turns each show/hide setting's "|"-separated values into an ordered
 * list of entries. Match checks every entry so that the last matching one wins, and Matches parses
 * a single entry and compares it with the library's company, title and version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary
{
    /// <summary>
    /// The library filter of a device description (target settings section
    /// "library-management/library-manager-filter"): each setting is named "show" or "hide" and
    /// holds a library ("Title, version (Company)", version or title may be "*") or a company
    /// ("* (Company)"). The last matching entry decides; a library no entry matches is shown unless
    /// the section only lists libraries to show.
    /// </summary>
    internal class LibraryManagerFilter
    {
        /// <summary>
        /// Key true means show and false means hide; entries keep the order of the settings,
        /// because a later match overrides an earlier one.
        /// </summary>
        private readonly List<KeyValuePair<bool, string>> _entries = new List<KeyValuePair<bool, string>>();

        internal LibraryManagerFilter(ITargetSection section)
        {
            // With no section or no settings the list stays empty, so Match shows every library.
            if (section?.Settings == null)
                return;
            foreach (ITargetSetting setting in section.Settings)
            {
                foreach (string stValue in (setting.Value ?? string.Empty).Split('|').Select(v => v.Trim()).Where(v => v.Length > 0))
                {
                    // A setting whose name starts with neither "show" nor "hide" adds no entry.
                    if (setting.Name.StartsWith("show", StringComparison.OrdinalIgnoreCase))
                        _entries.Add(new KeyValuePair<bool, string>(true, stValue));
                    else if (setting.Name.StartsWith("hide", StringComparison.OrdinalIgnoreCase))
                        _entries.Add(new KeyValuePair<bool, string>(false, stValue));
                }
            }
        }

        internal bool Match(IManagedLibrary library, IManagedLibraryManager libraryManager)
        {
            if (library == null)
                return false;
            FilterEntryMatch result = FilterEntryMatch.NotApplicable;
            foreach (KeyValuePair<bool, string> entry in _entries)
            {
                if (Matches(entry.Value, library))
                    result = entry.Key ? FilterEntryMatch.Show : FilterEntryMatch.Hide;
            }
            // When no entry matched, the library is shown if the list is empty or holds any hide
            // entry; a list of only show entries hides it.
            if (result == FilterEntryMatch.NotApplicable)
                return !_entries.Any() || _entries.Any(e => !e.Key);
            return result == FilterEntryMatch.Show;
        }

        private static bool Matches(string stEntry, IManagedLibrary library)
        {
            // For "Title, 1.2 (Company)" the company is "Company", the title "Title" and the
            // version "1.2"; an entry with no "(" or with its last ")" before it never matches.
            int nOpen = stEntry.LastIndexOf('(');
            int nClose = stEntry.LastIndexOf(')');
            if (nOpen < 0 || nClose < nOpen)
                return false;
            string stCompany = stEntry.Substring(nOpen + 1, nClose - nOpen - 1).Trim();
            string[] parts = stEntry.Substring(0, nOpen).Split(',');
            string stTitle = parts[0].Trim();
            // Without a comma any version matches, and an empty version matches any as well.
            string stVersion = parts.Length > 1 ? parts[1].Trim() : "*";
            return string.Equals(stCompany, library.Company, StringComparison.OrdinalIgnoreCase)
                && (stTitle == "*" || string.Equals(stTitle, library.Title, StringComparison.OrdinalIgnoreCase))
                && (stVersion == "*" || stVersion.Length == 0 || string.Equals(stVersion, library.Version?.ToString(), StringComparison.OrdinalIgnoreCase));
        }
    }
}
