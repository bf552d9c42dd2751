// Stand-in for the IDE's compiler interface (PELTELOR.ElreVia.Core.LanguageModel): a fault of a container library that a plug-in reports to the build;
// declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IContainerLibIssue : IExternalPluginFoundIssue
    {
    }
}
