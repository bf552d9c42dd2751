using System;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// Extensions for ILibManItem.
    /// These extensions chooses first in the interface hierarchy for which the item is a conforming type, then calls this method.
    /// If there is no return value like for instance Exception, the old methods are called.
    /// </summary>
    public static class ILibManItemExtensions
    {
        /// <summary>
        /// Tries to load the item. If loading fails, the exception occured during loading is returned else null
        /// </summary>
        /// <param name="lmi">Item</param>
        /// <returns>Exception occured during loading or null if loading was successful</returns>
        public static System.Exception TryLoad(this ILibManItem lmi)
        {
            // ILibManItem2 reports load failures itself; for older items the exception thrown by
            // Load is caught and returned instead.
            var lmi2 = lmi as ILibManItem2;
            if (lmi2 != null)
            {
                return lmi2.TryLoad();
            }

            try
            {
                lmi.Load();
                return null;
            }
            catch (Exception e)
            {
                return e;
            }
        }

        /// <summary>
        /// Tries to load the item. If loading fails, the exception occured during loading is returned else null
        /// </summary>
        /// <param name="lmi">Item</param>
        /// <param name="ctx">Resolution context helping to determine the target of placeholder libraries.</param>
        /// <returns>Exception occured during loading or null if loading was successful</returns>
        public static System.Exception TryLoad(this ILibManItem lmi, ILibraryResolutionContext ctx)
        {
            // Only ILibManItem4 uses the resolution context; for other items the context is
            // ignored and loading falls back to the context-free TryLoad.
            var lmi4 = lmi as ILibManItem4;
            if (lmi4 != null)
            {
                return lmi4.TryLoad(ctx);
            }

            return lmi.TryLoad();
        }

        /// <summary>
        /// Return the list of dependencies of the item. 
        /// This list is determined from the root item and includes also dependencies that can not be controlled by the library manager.
        /// (e.g. standard.lib -> other lib -> put)
        /// </summary>
        /// <param name="lmi">Item</param>
        /// <param name="ctx">Resolution context helping to determine the target of placeholder libraries.</param>
        /// <returns>List of dependent items</returns>
        public static ILibManItem[] GetDependencies(this ILibManItem lmi, ILibraryResolutionContext ctx)
        {
            // Only ILibManItem5 uses the resolution context; other items return their dependencies
            // without placeholder resolution.
            var lmi5 = lmi as ILibManItem5;
            if (lmi5 != null)
            {
                return lmi5.GetDependencies(ctx);
            }

            return lmi.GetDependencies();
        }
    }
}
