/*
 * Groups the required libraries that share one placeholder or display name. It keeps one stored
 * copy per inner key and merges into it the LibMan object guids that reference it.
 * RequiredLibraries finds a group by the static GetHashtableKey of a library or name, then calls
 * AddRequiredLibrary, RemoveRequiredLibrary or MarkAsPinned on it. Each of these calls is gated
 * through Represents against the name fixed in the constructor. GetConsolidatedRequiredLibrary
 * reduces the stored copies to the single library to load.
 */
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.LibManObject
{
    internal class ConsolidatedRequiredLibrary
    {
        /// <summary>
        /// Stored copies keyed by each library's own GetHashtableKey, not by the group's name key;
        /// an entry is dropped once its reference set is empty, and an empty dictionary is what
        /// makes RemoveRequiredLibrary report the group as finished.
        /// </summary>
        private readonly Dictionary<int, RequiredLibrary> _htRequiredLibraries;
        
        /// <summary>
        /// Takes the name from a placeholder library's Placeholder or an interface library's
        /// DisplayName; any other subtype leaves PlaceholderOrDisplayName null, so Represents is
        /// then asked about null.
        /// </summary>
        public ConsolidatedRequiredLibrary(RequiredLibrary requiredLibrary)
        {
            {
                var requiredPlaceholderLibrary = requiredLibrary as RequiredPlaceholderLibrary;
                if (requiredPlaceholderLibrary == null)
                {
                    var requiredInterfaceLibrary = requiredLibrary as RequiredInterfaceLibrary;
                    if (requiredInterfaceLibrary != null)
                        PlaceholderOrDisplayName = requiredInterfaceLibrary.DisplayName;
                }
                else
                {
                    PlaceholderOrDisplayName = requiredPlaceholderLibrary.Placeholder;
                }
            }

            _htRequiredLibraries = new Dictionary<int, RequiredLibrary>();
        }

        internal string PlaceholderOrDisplayName { get; private set; }

        /// <summary>
        /// Yields the same key as the static overload for the library passed to the constructor,
        /// because both hash the same name string.
        /// </summary>
        internal int GetHashtableKey()
        {
            return GetHashtableKey(PlaceholderOrDisplayName);
        }

        /// <summary>
        /// Dispatches on the runtime subtype; a library that is neither placeholder nor interface
        /// gets 0 directly, without the fixed offset the string overload adds.
        /// </summary>
        internal static int GetHashtableKey(RequiredLibrary requiredLibrary)
        {
            {
                var requiredPlaceholderLibrary = requiredLibrary as RequiredPlaceholderLibrary;
                if (requiredPlaceholderLibrary == null)
                {
                    var requiredInterfaceLibrary = requiredLibrary as RequiredInterfaceLibrary;
                    if (requiredInterfaceLibrary == null)
                        return 0;

                    return GetHashtableKey(requiredInterfaceLibrary);
                }

                return GetHashtableKey(requiredPlaceholderLibrary);
            }
        }

        private static int GetHashtableKey(RequiredPlaceholderLibrary requiredLibrary)
        {
            return GetHashtableKey(requiredLibrary.Placeholder);
        }
        private static int GetHashtableKey(RequiredInterfaceLibrary requiredLibrary)
        {
            return GetHashtableKey(requiredLibrary.DisplayName);
        }
        /// <summary>
        /// Adds a fixed offset in unchecked arithmetic to the default string hash, so equal names
        /// always give equal keys while distinct names can still collide; the default comparer
        /// hashes a null name as 0, leaving only the offset.
        /// </summary>
        internal static int GetHashtableKey(string stPlaceholderOrDisplayName)
        {
            unchecked
            {
                const int kSeed = 345378733;
                const int kMultiplicationCorrector = -1102782622;
                return kSeed * kMultiplicationCorrector + EqualityComparer<string>.Default.GetHashCode(stPlaceholderOrDisplayName);
            }
        }

        internal void AddRequiredLibrary(RequiredLibrary requiredLibrary)
        {
            // A library that does not represent this group's name is ignored without error, which
            // also covers a different name whose key collided in the outer dictionary.
            if(requiredLibrary.Represents(PlaceholderOrDisplayName))
            {
                var key = requiredLibrary.GetHashtableKey();
                RequiredLibrary originalRequiredLibrary;
                // On a known key only the references are merged, so the stored copy keeps its own
                // LinkAll and Pinned; a new key stores what Duplicate returns rather than the
                // caller's instance, so later Pinned changes land on the stored copy.
                if (_htRequiredLibraries.TryGetValue(key, out originalRequiredLibrary))
                    originalRequiredLibrary.AddReferences(requiredLibrary.GetReferences());
                else
                    _htRequiredLibraries.Add(key, requiredLibrary.Duplicate());
            }
        }

        /// <summary>
        /// Returns true only when this removal leaves the group with no stored copies; a name this
        /// group does not represent, or a key it does not hold, returns false and changes nothing.
        /// </summary>
        internal bool RemoveRequiredLibrary(RequiredLibrary requiredLibrary)
        {
            if (requiredLibrary.Represents(PlaceholderOrDisplayName))
            {
                var key = requiredLibrary.GetHashtableKey();
                RequiredLibrary originalRequiredLibrary;
                if (_htRequiredLibraries.TryGetValue(key, out originalRequiredLibrary))
                {
                    // True once no guid is left in the stored copy; guids that were never added
                    // are simply not found.
                    var bLast = originalRequiredLibrary.RemoveReferences(requiredLibrary.GetReferences());
                    if (bLast)
                    {
                        _htRequiredLibraries.Remove(key);

                        // take over the pinned logic from what has been there
                        requiredLibrary.Pinned = originalRequiredLibrary.Pinned;
                    }
                    // Example: with two stored copies of which one just emptied, one remains and
                    // the result is false; only removing the last copy makes it true.
                    return !_htRequiredLibraries.Any();
                }
            }
            return false;
        }

        /// <summary>
        /// Marks a required library as Pinned if askes for the specified placeholder library.
        /// </summary>
        /// <param name="requiredPlaceholderLibrary">The <see cref="IRequiredPlaceholderLibrary"/> to be pinned</param>
        internal void MarkAsPinned(IRequiredPlaceholderLibrary requiredPlaceholderLibrary)
        {
            if (requiredPlaceholderLibrary != null)
                MarkAsPinned(requiredPlaceholderLibrary.Placeholder);
        }

        /// <summary>
        /// Marks a required library as Pinned if askes for the specified interface library.
        /// </summary>
        /// <param name="requiredInterfaceLibrary">The <see cref="IRequiredInterfaceLibrary"/> to be pinned</param>
        internal void MarkAsPinned(IRequiredInterfaceLibrary requiredInterfaceLibrary)
        {
            if (requiredInterfaceLibrary != null)
                MarkAsPinned(requiredInterfaceLibrary.DisplayName);
        }

        /// <summary>
        /// Marks a required library as Pinned if askes for the specified named library.
        /// </summary>
        /// <param name="stPlaceholderOrDisplayName">The placeholder or display name of the library to be pinned</param>
        internal void MarkAsPinned(string stPlaceholderOrDisplayName)
        {
            // Every stored copy that represents the name is pinned, not just the first; a name no
            // copy represents pins nothing.
            foreach (var requiredLibrary in _htRequiredLibraries.Values)
            {
                if (requiredLibrary.Represents(stPlaceholderOrDisplayName))
                    requiredLibrary.Pinned = true;
            }
        }

        /// <summary>
        /// Checks weather a given Guid is either owner of or in reference to some required library
        /// </summary>
        /// <param name="guid">Guid to be checked.</param>
        /// <returns><c>true</c> if <paramref name="guid"/> is owner of or in reference to some required library. <c>false</c> otherwise.</returns>
        internal bool ContainsReference(System.Guid guid)
        {
            foreach (var reqLib in _htRequiredLibraries.Values)
            {
                if (reqLib.ContainsReference(guid))
                    return true;
            }
            
            return false;
        }

        /// <summary>
        /// Picks one library to load: the first interface library met in dictionary order is
        /// returned at once; otherwise the placeholder with the highest exact version wins, and on
        /// a tie the first one seen is kept.
        /// </summary>
        internal RequiredLibrary GetConsolidatedRequiredLibrary()
        {
            RequiredPlaceholderLibrary placeholderLibrary = null;
            System.Version maxVersion = null;
            foreach (var required in _htRequiredLibraries.Values)
            {
                var placeholder = required as RequiredPlaceholderLibrary;
                if (placeholder == null)
                {
                    var requiredInterfaceLibrary = required as RequiredInterfaceLibrary;
                    if (requiredInterfaceLibrary == null)
                        continue;

                    return requiredInterfaceLibrary;
                }

                ILibraryVersion libraryVersion;
                string stTitle, stCompany;
                // The version comes from parsing the placeholder's DefaultResolution display name;
                // title and company are not used here.
                InternalDisplayNameParser.ParseDisplayName(placeholder.DefaultResolution, out stTitle, out libraryVersion, out stCompany);
                var exactVersion = libraryVersion as ExactVersion;
                // Placeholders whose default does not parse to an ExactVersion are skipped, so a
                // group holding only such placeholders returns null.
                if (exactVersion != null)
                {
                    var version = new System.Version(exactVersion.Major, exactVersion.Minor, exactVersion.Build, exactVersion.Revision);
                    if (placeholderLibrary == null || maxVersion < version)
                    {
                        maxVersion = version;
                        placeholderLibrary = placeholder;
                    }
                }
            }

            return placeholderLibrary;
        }
    }
}
