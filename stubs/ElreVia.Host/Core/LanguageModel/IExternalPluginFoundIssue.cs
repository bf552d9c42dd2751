// Stand-in for the IDE's issue that a plug-in reports to the build.
using PELTELOR.ElreVia.Core.Messages;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IExternalPluginFoundIssue
    {
        ISourcePosition Position { get; }
        Severity Severity { get; }
    }
}
