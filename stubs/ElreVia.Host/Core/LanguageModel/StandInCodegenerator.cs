// Stand-in for the IDE's code generator (PELTELOR.ElreVia.Core.LanguageModel): the stand-in
// compiler generates no code; it reports a little-endian, frame-relative target.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal class StandInCodegenerator : ICodegenerator3
    {
        internal static readonly StandInCodegenerator Instance = new StandInCodegenerator();

        public bool MotorolaByteOrder => false;

        public int StackDisplacement => 0;

        public bool SupportSetNextStatement => true;

        public bool GetProperty(CodegeneratorProperties property) => false;
    }
}
