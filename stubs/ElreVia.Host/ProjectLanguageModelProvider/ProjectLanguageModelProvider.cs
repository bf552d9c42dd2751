// Stand-in for the IDE's provider of the language model of a project: the stand-in language model needs no update.
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.ProjectLanguageModelProvider
{
    [TypeGuid("{4f1b7d2e-8a63-4c05-b9e4-7d2c1a0f3e86}")]
    public class ProjectLanguageModelProvider : IProjectLanguageModelProvider
    {
        public void UpdateLanguageModel(int nProjectHandle)
        {
        }
    }
}
