// Stand-in for the IDE's language model manager, version 24.
using System;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILanguageModelManager24 : ILanguageModelManager22
    {
        void RemoveLanguageModelOfObject(int nProjectHandle, Guid objectGuid, bool bKeepDependencies);
    }
}
