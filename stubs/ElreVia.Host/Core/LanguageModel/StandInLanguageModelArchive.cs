// Stand-in compiler: what the stand-in command service stores as the language model of a compiled
// library: the names of the signatures of the precompile set (there is no compiled code).
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    [TypeGuid("{3d6f1b82-94c5-4e07-b2a8-5c1e9f0d7a34}")]
    [StorageVersion("3.3.0.0")]
    public class StandInLanguageModelArchive : GenericObject2
    {
        [DefaultSerialization("Signatures")]
        [StorageVersion("3.3.0.0")]
        private string[] _signatures = new string[0];

        public StandInLanguageModelArchive()
        {
        }

        public StandInLanguageModelArchive(string[] signatures)
        {
            _signatures = signatures;
        }

        public string[] Signatures => _signatures;
    }
}
