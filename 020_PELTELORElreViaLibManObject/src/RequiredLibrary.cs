using System;
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.LibManObject
{
    /// <summary>
    /// Base-class of  <see cref="RequiredPlaceholderLibrary"/> and <see cref="RequiredInterfaceLibrary"/>.
    /// </summary>
    public abstract class RequiredLibrary: IRequiredLibrary
    {
        /// <summary>
        /// Guids of the LibMan objects that request this library; the set ignores duplicates.
        /// </summary>
        private readonly HashSet<Guid> _hsReferences;

        /// <summary>
        /// The key is per requirement and is used by ConsolidatedRequiredLibrary to merge entries
        /// for the same library.
        /// </summary>
        internal abstract int GetHashtableKey();
        internal abstract RequiredLibrary Duplicate();
        internal abstract bool Represents(string stPlaceholderOrDisplayName);

        /// <summary>
        /// Constructor
        /// </summary>
        protected RequiredLibrary()
        {
            _hsReferences = new HashSet<Guid>();
        }

        /// <summary>
        /// Validateing method
        /// </summary>
        /// <param name="stMemberName">Member name</param>
        /// <param name="stMemberValue">Member value</param>
        /// <exception cref="ArgumentException">If member variable is incorrect</exception>
        protected void ValidateInstance(string stMemberName, string stMemberValue)
        {
            // Throws for null and for empty values alike.
            if (string.IsNullOrEmpty(stMemberValue))
                throw new ArgumentException("Instance not correctly initialized. " + stMemberName + " property must not be null or empty");
        }

        /// <summary>
        /// Link all property
        /// </summary>
        public bool LinkAll { get; set; }

        /// <summary>
        /// Is Pinned
        /// </summary>
        public bool Pinned { get; set; }

        /// <summary>
        /// Adds the guid of a LibMan object using the represented library. 
        /// </summary>
        /// <param name="guid">Guid of the LibMan object whish wants to have the represented library linked into the project.</param>
        /// <returns><c>true</c> if <paramref name="guid"/> was added, which is the first. <c>false</c> otherwise</returns>
        internal bool AddReference(Guid guid)
        {
            // Checked before adding, so true means the set was empty, even when the guid turns out
            // to be a duplicate.
            var bFirstReference = !_hsReferences.Any();
            _hsReferences.Add(guid);
            return bFirstReference;
        }

        /// <summary>
        /// Adds the guids of the LibMan objects using the represented library. 
        /// </summary>
        /// <param name="guids">Guids of the LibMan objects whish wants to have the represented library linked into the project.</param>
        /// <returns><c>true</c> if a guid was added, which is the first. <c>false</c> otherwise</returns>
        internal bool AddReferences(IEnumerable<Guid> guids)
        {
            // Reports whether the set was empty beforehand, even when guids is empty and nothing
            // is added.
            var bFirstReference = !_hsReferences.Any();
            foreach (var guid in guids)
                AddReference(guid);

            return bFirstReference;
        }

        /// <summary>
        /// Gets the guids of the LibMan objects using the represented library.
        /// </summary>
        /// <returns>Guids of all LibMan objects using the represented library.</returns>
        internal IEnumerable<Guid> GetReferences()
        {
            // Hands out the live set, not a copy.
            return _hsReferences;
        }

        /// <summary>
        /// Checks weather a given Guid is one of the LibMan objects using the represented library.
        /// </summary>
        /// <param name="guid">Guid to be checked.</param>
        /// <returns><c>true</c> if <paramref name="guid"/> is on of the LibMan objects using the represented library. <c>false</c> otherwise.</returns>
        internal bool ContainsReference(Guid guid)
        {
            return _hsReferences.Contains(guid);
        }

        /// <summary>
        /// Removes the to given references (a LibMan object using the library) from the list of users.
        /// </summary>
        /// <param name="references">Guid of LibMan object which does not need the represented library anymore.</param>
        /// <returns><c>true</c> if this was the last guid, which means that no LibMan object needs the represented library anymore. <c>false</c> otherwise.</returns>
        internal bool RemoveReferences(IEnumerable<Guid> references)
        {
            foreach (var guid in references)
                _hsReferences.Remove(guid);

            // True also when the set was already empty or none of the guids were present.
            return !_hsReferences.Any<Guid>();
        }
    }
}
