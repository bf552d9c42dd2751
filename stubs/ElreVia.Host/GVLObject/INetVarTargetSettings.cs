// Stand-in for the IDE's network-variable target settings (PELTELOR.ElreVia.GVLObject).
namespace PELTELOR.ElreVia.GVLObject
{
    public interface INetVarTargetSettings
    {
        /// <summary>The packet size in bytes of the protocol.</summary>
        int GetPackageSize(string stProtocol);
    }

    /// <summary>Limits of senders and receivers per protocol.</summary>
    public interface INetVarTargetSetting2 : INetVarTargetSettings
    {
        int GetMaxNumSender(string stProtocol);
        int GetMaxNumReceiver(string stProtocol);
    }
}
