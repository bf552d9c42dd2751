// Stand-in for the IDE's compiler interface (PELTELOR.ElreVia.Core.LanguageModel): a library whose namespace clashes with a given one, reported to the build;
// declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface INamespaceConflictIssue : IExternalPluginFoundIssue
    {
        string Namespace { get; }
        string Library { get; }
    }
}
