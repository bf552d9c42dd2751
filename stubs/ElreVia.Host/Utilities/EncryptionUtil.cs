// Stand-in for the IDE's encryption helper (PELTELOR.ElreVia.Utilities): AES with the key as given
// and a random IV written in front of the data.
using System.IO;
using System.Security.Cryptography;

namespace PELTELOR.ElreVia.Utilities
{
    public static class EncryptionUtil
    {
        public static byte[] GenerateRandomBytes(int nCount)
        {
            var bytes = new byte[nCount];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            return bytes;
        }

        public static void EncryptStream(Stream input, Stream output, byte[] key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                output.Write(aes.IV, 0, aes.IV.Length);
                using (var crypto = new CryptoStream(new NonClosingStream(output), aes.CreateEncryptor(), CryptoStreamMode.Write))
                    input.CopyTo(crypto);
            }
        }

        private sealed class NonClosingStream : Stream
        {
            private readonly Stream _inner;
            public NonClosingStream(Stream inner) { _inner = inner; }
            public override bool CanRead => false;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => _inner.Length;
            public override long Position { get => _inner.Position; set => _inner.Position = value; }
            public override void Flush() => _inner.Flush();
            public override int Read(byte[] buffer, int offset, int count) => throw new System.NotSupportedException();
            public override long Seek(long offset, SeekOrigin origin) => throw new System.NotSupportedException();
            public override void SetLength(long value) => throw new System.NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => _inner.Write(buffer, offset, count);
        }
    }
}
