// Stand-in for the IDE's online variable reference (monitoring) (PELTELOR.ElreVia.Core.Online).
namespace PELTELOR.ElreVia.Core.Online
{
    public interface IOnlineVarRef
    {
        VarRefState State { get; }
        object Value { get; }
        bool Forced { get; }
        object PreparedValue { get; }
    }
}
