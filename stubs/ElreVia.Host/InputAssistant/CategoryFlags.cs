// Stand-in for the IDE's options of an input assistant category (PELTELOR.ElreVia.InputAssistant).
using System;

namespace PELTELOR.ElreVia.InputAssistant
{
    [Flags]
    public enum CategoryFlags
    {
        None = 0,
        CategoryFlagInstancesOnly = 1,
        CategoryFlagInsertWithArguments = 2
    }
}
