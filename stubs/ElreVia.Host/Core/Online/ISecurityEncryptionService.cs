// Stand-in for the IDE's encryption of the password a device login sends
// (PELTELOR.ElreVia.Core.Online); declaration only.
namespace PELTELOR.ElreVia.Core.Online
{
    public interface ISecurityEncryptionService
    {
        /// <summary>The password as the device's login expects it: type 1 = XOR with the challenge,
        /// type 2 = asymmetric with the device's value and salt.</summary>
        byte[] EncryptPassword(uint nType, string stPassword, byte[] serverValue, string stSalt, uint dwChallenge, EncryptionContext context);
    }
}
