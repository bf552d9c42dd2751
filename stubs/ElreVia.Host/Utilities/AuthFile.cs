// Stand-in for the IDE's file access helper (PELTELOR.ElreVia.Utilities.AuthFile): plain
// System.IO calls (the IDE's version adds signature checks for signed files).
using System.IO;

namespace PELTELOR.ElreVia.Utilities
{
    public static class AuthFile
    {
        public static bool Exists(string path) => File.Exists(path);

        public static AuthFileStream OpenRead(string path) => new AuthFileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, false);

        /// <summary>Like File.OpenWrite: opens or creates, does not truncate.</summary>
        public static AuthFileStream OpenWrite(string path) => new AuthFileStream(path, FileMode.OpenOrCreate, FileAccess.Write);

        public static void Copy(string sourceFileName, string destFileName, bool overwrite) => File.Copy(sourceFileName, destFileName, overwrite);

        public static void Delete(string path) => File.Delete(path);
        public static AuthFileStream Create(string path) => new AuthFileStream(path, FileMode.Create, FileAccess.ReadWrite);
        /// <summary>The file beside a signed file that holds its PKCS#7 signature.</summary>
        public static string GetSignatureFileName(string path) => path + ".signature";
        /// <summary>The signature (null when there is none) and the content of the signed file.</summary>
        public static byte[] ReadAllSignatureBytes(string signatureFileName, out byte[] file)
        {
            string path = signatureFileName.Substring(0, signatureFileName.Length - ".signature".Length);
            file = File.ReadAllBytes(path);
            return File.Exists(signatureFileName) ? File.ReadAllBytes(signatureFileName) : null;
        }

        public static string ReadAllText(string path, System.Text.Encoding encoding) => File.ReadAllText(path, encoding);

        public static void WriteAllText(string path, string contents) => File.WriteAllText(path, contents);

        public static AuthFileStream Open(string path, FileMode mode) => new AuthFileStream(path, mode);

        public static byte[] ReadAllBytes(string path) => File.ReadAllBytes(path);

        public static string[] ReadAllLines(string path, System.Text.Encoding encoding) => File.ReadAllLines(path, encoding);
        public static void WriteAllLines(string path, System.Collections.Generic.IEnumerable<string> contents, System.Text.Encoding encoding) => File.WriteAllLines(path, contents, encoding);

        public static void Move(string sourceFileName, string destFileName) => File.Move(sourceFileName, destFileName);

        public static void SetCreationTime(string path, System.DateTime time) => File.SetCreationTime(path, time);

        public static void SetLastWriteTime(string path, System.DateTime time) => File.SetLastWriteTime(path, time);

        public static void SetLastAccessTime(string path, System.DateTime time) => File.SetLastAccessTime(path, time);

        public static void SetAttributes(string path, FileAttributes attributes) => File.SetAttributes(path, attributes);
    }
}
