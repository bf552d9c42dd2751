// Stand-in for the IDE's online variable reference (monitoring) (PELTELOR.ElreVia.Core.Online).
namespace PELTELOR.ElreVia.Core.Online
{
    public interface IOnlineVarRef
    {
        VarRefState State { get; }
        object Value { get; }
        bool Forced { get; }
        object PreparedValue { get; }
        /// <summary>The bytes read from the device, null before the first read.</summary>
        byte[] RawValue { get; }
        /// <summary>Raised when a monitoring cycle read the value.</summary>
        event OnlineVarRefEventHandler Changed;
        /// <summary>Ends the watch.</summary>
        void Release();
    }

    /// <summary>An online variable reference that carries a tag of its user.</summary>
    public interface IOnlineVarRef2 : IOnlineVarRef
    {
        object Tag { get; set; }
    }

    public delegate void OnlineVarRefEventHandler(IOnlineVarRef onlineVarRef);
}
