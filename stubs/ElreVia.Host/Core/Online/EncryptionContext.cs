// Stand-in for the IDE's context handed to the password encryption service
// (PELTELOR.ElreVia.Core.Online).
namespace PELTELOR.ElreVia.Core.Online
{
    public class EncryptionContext
    {
        public IOnlineDevice OnlineDevice { get; set; }
    }
}
