// Stand-in for the IDE's secure device communication (PELTELOR.ElreVia.Core.Online).
namespace PELTELOR.ElreVia.Core.Online
{
    public interface IOnlineDeviceSecurity
    {
        bool TryEncryptedCommunication { get; set; }
    }
}
