// Stand-in for the IDE's language model provider service.
using System;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILMProviderService
    {
        bool IsExcludedFromBuild(int nProjectHandle, Guid objectGuid);
    }
}
