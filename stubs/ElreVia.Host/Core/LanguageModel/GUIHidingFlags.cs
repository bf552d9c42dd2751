// Stand-in for the IDE's flags of the attributes that hide signatures and variables in the user
// interface (PELTELOR.ElreVia.Core.LanguageModel).
using System;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    [Flags]
    public enum GUIHidingFlags
    {
        None = 0,
        Hide = 1,
        Level = 2,
        AllAttributes = Hide | Level
    }
}
