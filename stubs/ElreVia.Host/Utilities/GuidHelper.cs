// Stand-in for the IDE's GUID helper (PELTELOR.ElreVia.Utilities): name-based GUIDs after RFC 4122
// (version 3 with MD5, version 5 with SHA-1) from a namespace GUID and a name.
using System;
using System.Security.Cryptography;
using System.Text;

namespace PELTELOR.ElreVia.Utilities
{
    public static class GuidHelper
    {
        public enum UUIDVersion
        {
            name_based_md5 = 3,
            name_based_sha1 = 5,
            Version5 = name_based_sha1
        }

        /// <summary>Name-based GUID (MD5) of the name within the two namespace GUIDs.</summary>
        public static Guid CreateNameBasedGuid(Guid namespace1, Guid namespace2, string stName)
        {
            return CreateNameBasedGuid(namespace1, namespace2, stName, UUIDVersion.name_based_md5);
        }

        /// <summary>A name-based GUID (RFC 4122) of the name in one namespace.</summary>
        public static Guid CreateNameBasedGuid(Guid namespace1, string stName, UUIDVersion version)
        {
            byte[] name = Encoding.UTF8.GetBytes(stName ?? string.Empty);
            byte[] data = new byte[16 + name.Length];
            Array.Copy(ToNetworkOrder(namespace1), 0, data, 0, 16);
            Array.Copy(name, 0, data, 16, name.Length);
            byte[] hash;
            using (HashAlgorithm algorithm = version == UUIDVersion.name_based_sha1 ? (HashAlgorithm)SHA1.Create() : MD5.Create())
                hash = algorithm.ComputeHash(data);
            byte[] uuid = new byte[16];
            Array.Copy(hash, uuid, 16);
            uuid[6] = (byte)((uuid[6] & 0x0F) | ((int)version << 4));
            uuid[8] = (byte)((uuid[8] & 0x3F) | 0x80);
            return new Guid(ToNetworkOrder(uuid));
        }

        public static Guid CreateNameBasedGuid(Guid namespace1, Guid namespace2, string stName, UUIDVersion version)
        {
            byte[] name = Encoding.UTF8.GetBytes(stName ?? string.Empty);
            byte[] data = new byte[32 + name.Length];
            Array.Copy(ToNetworkOrder(namespace1), 0, data, 0, 16);
            Array.Copy(ToNetworkOrder(namespace2), 0, data, 16, 16);
            Array.Copy(name, 0, data, 32, name.Length);
            byte[] hash;
            using (HashAlgorithm algorithm = version == UUIDVersion.name_based_sha1 ? (HashAlgorithm)SHA1.Create() : MD5.Create())
                hash = algorithm.ComputeHash(data);
            byte[] uuid = new byte[16];
            Array.Copy(hash, uuid, 16);
            uuid[6] = (byte)((uuid[6] & 0x0F) | ((int)version << 4));
            uuid[8] = (byte)((uuid[8] & 0x3F) | 0x80);
            return new Guid(ToNetworkOrder(uuid));
        }

        /// <summary>Swaps the first three fields between the .NET layout and network byte order (both ways).</summary>
        private static byte[] ToNetworkOrder(Guid guid) => ToNetworkOrder(guid.ToByteArray());

        private static byte[] ToNetworkOrder(byte[] b)
        {
            byte[] r = (byte[])b.Clone();
            Array.Reverse(r, 0, 4);
            Array.Reverse(r, 4, 2);
            Array.Reverse(r, 6, 2);
            return r;
        }
    }
}
