// Stand-in for the IDE's language model command service (storing language models in archives).
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILMCommandService
    {
        void SavePreCompileSetToArchive(ILMPreCompileSet compileSet, IArchiveWriter2 archive, ISharedDataStorage sharedDataStorage, Profile profile, IArchiveReporter reporter, PreCompileSetArchiveStorageFormat format);
        void SaveParseTreeToArchive(ILMPreCompileSet compileSet, ICompiledPOU compiledPOU, IArchiveWriter2 archive, ISharedDataStorage sharedDataStorage);
    }
}
