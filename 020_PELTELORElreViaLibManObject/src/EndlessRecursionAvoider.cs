using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.LibManObject
{
    /// <summary>
    /// Helper class to help implementing endless recursion checks when resolving a library item 
    /// (dependency resolution, library management, iecsymbol extraction, getting the displayname of an item)
    /// </summary>
    internal class EndlessRecursionAvoider
    {
        /// <summary>
        /// Returns true on a repeat visit and records the visit in every case. Plain items are
        /// repeats by identity alone; placeholder items are repeats only when the same resolution
        /// display name has already been seen. A null resolution counts as one name of its own.
        /// </summary>
        internal bool IsAlreadyVisited(ILibManItem lmi)
        {
            bool result = false;
            IPlaceholderLibManItem plmi = lmi as IPlaceholderLibManItem;
            if (plmi == null)
            {
                result = _visitedLibraries.ContainsKey(lmi);
                _visitedLibraries[lmi] = null;  // null to not care about resolution
            }
            else
            {
                LHashSet<string> alreadyVisitedResolutions;
                if (_visitedLibraries.TryGetValue(lmi, out alreadyVisitedResolutions))
                {
                    result = !alreadyVisitedResolutions.Add(plmi.EffectiveResolution?.DisplayName);  // if item can be removed (= already there), we have found a repeated visit
                }
                else
                {
                    alreadyVisitedResolutions = new LHashSet<string>();
                    _visitedLibraries[lmi] = alreadyVisitedResolutions;
                    alreadyVisitedResolutions.Add(plmi.EffectiveResolution?.DisplayName);
                }
            }
            return result;
        }

        /// <summary>
        /// Remembers which ILibManItems we have already visited
        /// (for managed libraries, we may encounter a single ILibManItem several times resolved to different concrete libraries. That way
        /// we can react also correctly in that case.
        /// </summary>
        private readonly LDictionary<ILibManItem, LHashSet<string>> _visitedLibraries = new LDictionary<ILibManItem, LHashSet<string>>();
    }
}
