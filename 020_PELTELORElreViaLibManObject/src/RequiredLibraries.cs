using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.LibManObject
{
    /// <summary>
    /// Holds the required libraries, consolidated by placeholder or display name.
    /// </summary>
    internal class RequiredLibraries
    {
        /// <summary>
        /// Keyed by a hash of the placeholder or display name, so two different names with the same
        /// hash share one entry.
        /// </summary>
        private readonly Dictionary<int, ConsolidatedRequiredLibrary> _htRequiredLibrariesConsolidated;

        internal RequiredLibraries()
        {
            _htRequiredLibrariesConsolidated = new Dictionary<int, ConsolidatedRequiredLibrary>();
        }

        /// <summary>
        /// Stores a required library and its meta information.
        /// </summary>
        /// <param name="requiredLibrary">The required library</param>
        /// <returns><c>True</c> if <paramref name="requiredLibrary"/> was added for the first time to this container. <c>False</c> otherwise.</returns>
        internal bool AddRequiredLibrary(RequiredLibrary requiredLibrary)
        {
            // make sure there is at most one meta object for a required library and a LibMan object
            var bFirst = true;
            // A requirement that is neither a placeholder nor an interface library gets key 0.
            var hashtableKey = ConsolidatedRequiredLibrary.GetHashtableKey(requiredLibrary);
            ConsolidatedRequiredLibrary consolidatedRequiredLibrary;
            if (_htRequiredLibrariesConsolidated.TryGetValue(hashtableKey, out consolidatedRequiredLibrary))
                bFirst = false;
            else
            {
                consolidatedRequiredLibrary = new ConsolidatedRequiredLibrary(requiredLibrary);
                _htRequiredLibrariesConsolidated[hashtableKey] = consolidatedRequiredLibrary;
            }

            // Also runs for the first requirement, so the consolidated entry holds a duplicate of
            // it and not the caller's instance.
            consolidatedRequiredLibrary.AddRequiredLibrary(requiredLibrary);

            return bFirst;
        }

        /// <summary>
        /// Removes a required library and all its meta information (i.e. <see cref="RequiredLibrary"/> of the required library <paramref name="requiredLibrary"/>) that is not needed by any other LibMan object.
        /// </summary>
        /// <param name="requiredLibrary">A <i>dummy</i> required library with the meta information of the LibMan object that wants to remove it.</param>
        /// <remarks>If is either sufficient that the placeholder or display name of the required library of both instances match or - in case there is a <see cref="RequiredLibrary"/> object - match. Other meta information (version, <see cref="RequiredLibrary.LinkAll"/>, <see cref="RequiredLibrary.Pinned"/>) is ignored.</remarks>
        /// <returns><c>True</c> if <paramref name="requiredLibrary"/> was the last required library in this container. <c>False</c> otherwise.</returns>
        internal bool RemoveRequiredLibrary(RequiredLibrary requiredLibrary)
        {
            var hashtableKey = ConsolidatedRequiredLibrary.GetHashtableKey(requiredLibrary);
            ConsolidatedRequiredLibrary consolidatedRequiredLibrary;
            if (_htRequiredLibrariesConsolidated.TryGetValue(hashtableKey, out consolidatedRequiredLibrary))
            {
                // True only when the last requirement inside the entry was removed; the entry is
                // then dropped.
                var bLast = consolidatedRequiredLibrary.RemoveRequiredLibrary(requiredLibrary);

                // make sure the owner LibMan object is not involved anymore
                if (bLast)
                    _htRequiredLibrariesConsolidated.Remove(hashtableKey);

                return bLast;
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
        /// <param name="stPlaceholderName">The placeholder or display name of the library to be pinned</param>
        internal void MarkAsPinned(string stPlaceholderName)
        {
            // Does nothing when no entry exists under the name's key.
            var hashtableKey = ConsolidatedRequiredLibrary.GetHashtableKey(stPlaceholderName);
            ConsolidatedRequiredLibrary consolidatedRequiredLibrary;
            if (_htRequiredLibrariesConsolidated.TryGetValue(hashtableKey, out consolidatedRequiredLibrary))
                consolidatedRequiredLibrary.MarkAsPinned(stPlaceholderName);
        }

        /// <summary>
        /// Checks weather a given Guid is either owner of or in reference to some required library
        /// </summary>
        /// <param name="guid">Guid to be checked.</param>
        /// <returns><c>true</c> if <paramref name="guid"/> is owner of or in reference to some required library. <c>false</c> otherwise.</returns>
        internal bool ContainsReference(System.Guid guid)
        {
            foreach (var crl in _htRequiredLibrariesConsolidated.Values)
            {
                if (crl.ContainsReference(guid))
                    return true;
            }

            return false;
        }

        internal IEnumerable<RequiredLibrary> RequiredLibs {
            get
            {
                // Yields one requirement per name, chosen by GetConsolidatedRequiredLibrary; it is
                // null when no entry has an exact version or a known type.
                return _htRequiredLibrariesConsolidated.Values.Select(crl => crl.GetConsolidatedRequiredLibrary());
            }
        }

    }
}
