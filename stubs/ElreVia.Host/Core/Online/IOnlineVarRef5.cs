// Stand-in for the IDE's online variable reference, version 5 (flow control).
namespace PELTELOR.ElreVia.Core.Online
{
    public interface IOnlineVarRef5 : IOnlineVarRef
    {
        bool FlowControl { get; }
        bool Reached { get; }
    }
}
