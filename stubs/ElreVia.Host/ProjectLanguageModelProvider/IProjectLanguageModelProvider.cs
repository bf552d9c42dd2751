// Stand-in for the IDE's provider of the language model of a project.
namespace PELTELOR.ElreVia.ProjectLanguageModelProvider
{
    public interface IProjectLanguageModelProvider
    {
        /// <summary>Brings the language model of the project up to date.</summary>
        void UpdateLanguageModel(int nProjectHandle);
    }
}
