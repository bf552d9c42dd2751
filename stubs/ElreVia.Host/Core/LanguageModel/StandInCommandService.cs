// Stand-in compiler: the language-model command service. A precompile set is stored as the names of
// its signatures; a parse tree as the name of its POU's signature.
using System.Linq;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal class StandInCommandService : ILMCommandService
    {
        public void SavePreCompileSetToArchive(ILMPreCompileSet compileSet, IArchiveWriter2 archive, ISharedDataStorage sharedDataStorage, Profile profile, IArchiveReporter reporter, PreCompileSetArchiveStorageFormat format)
        {
            string[] names = (compileSet.AllSignaturesFlat ?? new ISignature[0]).Select(s => s.OrgName).ToArray();
            archive.Save(new StandInLanguageModelArchive(names), sharedDataStorage, profile, reporter);
        }

        public void SaveParseTreeToArchive(ILMPreCompileSet compileSet, ICompiledPOU compiledPOU, IArchiveWriter2 archive, ISharedDataStorage sharedDataStorage)
        {
            ISignature signature = compileSet.AllSignaturesFlat?.FirstOrDefault(s => s.Id == compiledPOU.SignatureId);
            archive.Save(new StandInLanguageModelArchive(new[] { signature?.OrgName }), sharedDataStorage);
        }
    }
}
