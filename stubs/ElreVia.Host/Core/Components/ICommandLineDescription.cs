// Stand-in for the IDE's description of a command-line entry (PELTELOR.ElreVia.Core.Components).
namespace PELTELOR.ElreVia.Core.Components
{
    public interface ICommandLineDescription
    {
        string CmdName { get; }
        string CmdDescription { get; }
        bool Unique { get; }
        bool Mandatory { get; }
    }
}
