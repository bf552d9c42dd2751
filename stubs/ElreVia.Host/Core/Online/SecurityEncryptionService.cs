// Stand-in for the IDE's password encryption at device login (PELTELOR.ElreVia.Core.Online). The
// stand-in devices (StandInDevice) check the same plain scheme: a SHA-256 hash of salt, password
// and the device's value for the asymmetric login, the password XORed with the challenge for XOR.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Online
{
    [TypeGuid("{0c1b7d6e-2a39-4f58-8e47-5d6c3b2a1f09}")]
    public class SecurityEncryptionService : ISecurityEncryptionService
    {
        public byte[] EncryptPassword(uint nType, string stPassword, byte[] serverValue, string stSalt, uint dwChallenge, EncryptionContext context)
            => Encrypt(nType, stPassword, serverValue, stSalt, dwChallenge);

        public static byte[] Encrypt(uint nType, string stPassword, byte[] serverValue, string stSalt, uint dwChallenge)
        {
            byte[] password = Encoding.UTF8.GetBytes(stPassword ?? string.Empty);
            if (nType == 1)
            {
                byte[] key = BitConverter.GetBytes(dwChallenge);
                return password.Select((b, i) => (byte)(b ^ key[i % 4])).ToArray();
            }
            using (SHA256 sha = SHA256.Create())
                return sha.ComputeHash(Encoding.UTF8.GetBytes((stSalt ?? string.Empty) + "\0").Concat(password).Concat(serverValue ?? new byte[0]).ToArray());
        }
    }
}
