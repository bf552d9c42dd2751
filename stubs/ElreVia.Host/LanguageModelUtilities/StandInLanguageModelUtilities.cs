// Stand-in for the IDE's language-model utilities: the compile utilities are the stand-in
// compiler's (LanguageModelManager); constant evaluation (PreCompileUtils) is not stood in yet.
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.LanguageModelUtilities
{
    [TypeGuid("{c3e5a7b9-2d4f-4a6c-8e0a-1b3d5f7a9c21}")]
    public class StandInLanguageModelUtilities : ILanguageModelUtilities2
    {
        public ICompileUtils CompileUtils => (ICompileUtils)Core.ComponentModel.ComponentModel.Singleton.Resolve(typeof(ILanguageModelManager), true, false);

        public IPreCompileUtilities PreCompileUtils => null;
    }
}
