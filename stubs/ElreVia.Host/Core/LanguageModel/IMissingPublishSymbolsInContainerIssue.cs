// Stand-in for the IDE's compiler interface (PELTELOR.ElreVia.Core.LanguageModel): a library of a container library that does not publish its symbols, reported to the build;
// declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IMissingPublishSymbolsInContainerIssue : IContainerLibIssue
    {
        string Library { get; }
    }
}
