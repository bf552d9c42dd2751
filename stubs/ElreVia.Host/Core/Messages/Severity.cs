// Stand-in for the IDE's message severity (PELTELOR.ElreVia.Core.Messages).
namespace PELTELOR.ElreVia.Core.Messages
{
    public enum Severity
    {
        Text,
        Information,
        Warning,
        Error,
        FatalError
    }
}
