// Stand-in for the IDE's check of licensed key flags of plug-in types (PELTELOR.ElreVia.Utilities).
// No licence container exists here, so no key flag is ever set.
using System;

namespace PELTELOR.ElreVia.Utilities
{
    public static class CodeAccessSecurity
    {
        public static bool CheckKeyFlagForType(Guid typeGuid, string stKeyFlag) => false;
    }
}
