namespace PELTELOR.ElreVia.LibManObject
{
    using System.Collections.Generic;
    using PELTELOR.ElreVia.Core.Components;

    /// <summary>
    /// Implements a rebranding handler
    /// </summary>
    [TypeGuid("{99999999-f8ea-480b-8e68-8cb1db91912f}")]
    public class RebrandingHandler : IRebrandingHandler
    {
        /// <summary>
        /// Dictionary with rebrandings.
        /// </summary>
        private Dictionary<string, string>? _htRebrandings;

        /// <summary>
        /// Is the rebranging handler initialized?
        /// </summary>
        private bool _bInitialized;

        /// <inheritdoc />
        public bool IsRebrandedCompany(string stCompanyNameOld, string stCompanyNameNew)
        {
            Initialize();
            // The match needs both the old name, looked up case-sensitively, and the exact new
            // name it maps to.
            return _htRebrandings!.TryGetValue(stCompanyNameOld, out string? rebrandedCompanyNameNew)
                && rebrandedCompanyNameNew == stCompanyNameNew;
        }

        /// <summary>
        /// Initializes the underlying data.
        /// </summary>
        private void Initialize()
        {
            if (_bInitialized)
                return;

            _htRebrandings = new Dictionary<string, string>();
            // For duplicate old names the first provider wins; entries with an empty old or new
            // name are ignored.
            foreach (IRebrandingProvider provider in APEnvironment.CreateRebrandingProviders())
            {
                foreach (IRebranding rebranding in provider.GetRebrandings())
                {
                    if (!string.IsNullOrEmpty(rebranding.OldCompanyName) && !string.IsNullOrEmpty(rebranding.NewCompanyName) && !_htRebrandings.ContainsKey(rebranding.OldCompanyName))
                        _htRebrandings.Add(rebranding.OldCompanyName, rebranding.NewCompanyName);
                }
            }
            _bInitialized = true;
        }

        /// <summary>
        /// Checks if there is a rebranded library (old company name) in the enumeration of libraries.
        /// </summary>
        /// <param name="libraries">Enumeration of libraries.</param>
        /// <param name="stRebrandedLibNewCompanyName">The new name of the found rebranded library - if more than one library match the first one is returned.</param>
        /// <returns><c>true</c>if one rebranded libray is found. Otherwise <c>false</c>.</returns>
        private bool ExistsRebrandedLibWithOldCompanyName(IEnumerable<string> libraries, out string? stRebrandedLibNewCompanyName)
        {
            bool bFound = false;
            stRebrandedLibNewCompanyName = null;

            foreach (string stLibDisplayName in libraries)
            {
                // Only the first library whose company has a rebranding is used, so with several
                // old companies only one mapping is applied.
                if (InternalDisplayNameParser.ParseDisplayName(stLibDisplayName, out string _, out ILibraryVersion _, out string stLibCompanyName))
                {
                    if (_htRebrandings!.TryGetValue(stLibCompanyName, out stRebrandedLibNewCompanyName))
                    {
                        bFound = true;
                        break;
                    }
                }
            }

            return bFound;
        }

        /// <summary>
        /// Finds the newest version of rebranded library with new company name.
        /// </summary>
        /// <param name="libraries">Enumeration of libraries.</param>
        /// <param name="stRebrandedLibNewCompanyName">Newer company name of the rebranded library.</param>
        /// <returns>The first library with the highest version number.</returns>
        private string? FindNewestRebrandedLibWithNewCompanyName(IEnumerable<string> libraries, string? stRebrandedLibNewCompanyName)
        {
            string? result = null;
            if (stRebrandedLibNewCompanyName == null)
                return result;

            var version = new ExactVersion(0, 0, 0, 0);
            foreach (string stLibDisplayName in libraries)
            {
                if (InternalDisplayNameParser.ParseDisplayName(stLibDisplayName, out string _, out ILibraryVersion libVersion, out string stLibCompanyName))
                {
                    // The first found newest library immediately returned.
                    if (libVersion is NewestVersion && stRebrandedLibNewCompanyName == stLibCompanyName)
                        return stLibDisplayName;

                    if (libVersion is ExactVersion exactVersion && stRebrandedLibNewCompanyName == stLibCompanyName && version.ToVersion() < exactVersion.ToVersion())
                    {
                        version = exactVersion;
                        result = stLibDisplayName;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Filter the rebranded libraries so that only libraries that are rebranded are filtered and the newer ones are returned.
        /// </summary>
        /// <param name="libraries">Enumeration of libraries.</param>
        /// <returns>Filteted library enumeration.</returns>
        internal IEnumerable<string> FilterRebrandedLibraries(IEnumerable<string> libraries)
        {
            Initialize();
            // If the list has no old-company library, or no library with the new company name, the
            // input is returned unchanged. Otherwise it collapses to a single new-company library.
            if (!ExistsRebrandedLibWithOldCompanyName(libraries, out string? stRebrandedLibNewCompanyName))
                return libraries;

            string? stHighestVersionRebrandedLibNewCompanyName = FindNewestRebrandedLibWithNewCompanyName(libraries, stRebrandedLibNewCompanyName);
            if (stHighestVersionRebrandedLibNewCompanyName == null)
                return libraries;

            return new string[] { stHighestVersionRebrandedLibNewCompanyName };
        }
    }
}
