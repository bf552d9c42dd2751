using System.Linq;

namespace PELTELOR.ElreVia.Breakpoints
{
    public partial class BreakpointView
    {
        /// <summary>
        /// The breakpoints to set for the dialog's breakpoint: itself when it halts in every
        /// instance, else one breakpoint for each instance path.
        /// </summary>
        private static BP[] ResolveBreakpointsToSet(BP bp, string[] allInstancePaths)
        {
            if (bp == null)
                return new BP[0];
            if (allInstancePaths == null || allInstancePaths.Length <= 1)
            {
                if (allInstancePaths != null && allInstancePaths.Length == 1)
                    bp.InstancePaths = allInstancePaths;
                return new[] { bp };
            }
            return allInstancePaths.Select(p => bp.CloneFor(new[] { p })).ToArray();
        }
    }
}
