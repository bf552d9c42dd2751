/*
 * Extension methods that call the richest ILibManItem interface version an item supports and fall
 * back to the basic members otherwise. The loading methods report failure by returning the
 * exception, with null meaning success.
 */
using System;

namespace PELTELOR.ElreVia.LibManObject
{
    public static class ILibManItemExtensions
    {
        /// <summary>
        /// Without ILibManItem2, Load is called and any exception is caught and returned instead of
        /// thrown.
        /// </summary>
        public static Exception TryLoad(this ILibManItem lmi)
        {
            var lmi2 = lmi as ILibManItem2;
            if (lmi2 != null)
                return lmi2.TryLoad();

            try
            {
                lmi.Load();
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        /// <summary>
        /// The context is used only by ILibManItem4 items; older items load without it through the
        /// overload above.
        /// </summary>
        public static Exception TryLoad(this ILibManItem lmi, ILibraryResolutionContext ctx)
        {
            var lmi4 = lmi as ILibManItem4;
            if (lmi4 != null)
                return lmi4.TryLoad(ctx);

            return lmi.TryLoad();
        }

        /// <summary>
        /// Items lacking ILibManItem5 ignore the context and return their context-free
        /// dependencies.
        /// </summary>
        public static ILibManItem[] GetDependencies(this ILibManItem lmi, ILibraryResolutionContext ctx)
        {
            var lmi5 = lmi as ILibManItem5;
            if (lmi5 != null)
                return lmi5.GetDependencies(ctx);

            return lmi.GetDependencies();
        }
    }
}
