// Stand-in for the IDE's dongle wrapper (PELTELOR.ElreVia.CodeMeter): builds the vendor API's access requests.
using CodeMeter;

namespace PELTELOR.ElreVia.CodeMeter
{
    public static class CodeMeterHelper
    {
        public static CmAccess CreateSecureCmAccess() => new CmAccess();

        public static CmAccess2 CreateSecureCmAccess2() => new CmAccess2();
    }
}
