using System;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.Breakpoints
{
    /// <summary>The texts of a breakpoint in the breakpoint view.</summary>
    internal class BreakpointHelper
    {
        /// <summary>The name of the breakpoint's object; empty when the object is gone.</summary>
        internal string GetPOUName(IBP bp)
        {
            try
            {
                return APEnvironment.ObjectMgr.GetMetaObjectStub(bp.ProjectHandle, bp.ObjectGuid).Name;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>The variable of a data breakpoint, else object and position.</summary>
        internal string GetLocationText(IBP bp)
        {
            if (bp is IBP5 bp5 && bp5.IsDataBreakpoint())
                return bp5.Data;
            return Common.GetLocationText(bp.ProjectHandle, bp.ObjectGuid, bp.Position);
        }

        internal string GetHitCountConditionText(IBP bp)
        {
            BP breakpoint = bp as BP;
            if (breakpoint == null)
                return Strings.HitCountAlways;
            switch (breakpoint.HitCountCondition)
            {
                case HitCountCondition.Equal:
                    return string.Format(Strings.HitCountEqual, breakpoint.HitCount);
                case HitCountCondition.GreaterOrEqual:
                    return string.Format(Strings.HitCountGreaterOrEqual, breakpoint.HitCount);
                case HitCountCondition.Multiple:
                    return string.Format(Strings.HitCountMultiple, breakpoint.HitCount);
                default:
                    return Strings.HitCountAlways;
            }
        }

        /// <summary>The tool tip of a breakpoint: where it is and when it halts.</summary>
        internal string GetInformation(IBP bp)
        {
            return string.Format(Strings.BreakpointInformation, GetLocationText(bp), GetHitCountConditionText(bp));
        }
    }
}
