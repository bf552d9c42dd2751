// Stand-in for the IDE's code generator constants (PELTELOR.ElreVia.Compiler): target setting paths
// the code generator reads.
namespace PELTELOR.ElreVia.Compiler
{
    public static class CGConstants
    {
        public const string TRG_BYTESUPPORT = "codegenerator\\byte-support";
    }
}
