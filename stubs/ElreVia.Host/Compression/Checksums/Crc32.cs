// Stand-in for the IDE's CRC-32 checksum (the zip polynomial).
namespace PELTELOR.ElreVia.Compression.Checksums
{
    public class Crc32
    {
        private static readonly uint[] s_table = CreateTable();
        private uint _crc = 0xFFFFFFFF;

        private static uint[] CreateTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                table[i] = c;
            }
            return table;
        }

        public long Value => _crc ^ 0xFFFFFFFF;

        public void Reset() => _crc = 0xFFFFFFFF;

        public void Update(byte[] buffer) => Update(buffer, 0, buffer.Length);

        public void Update(byte[] buffer, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
                _crc = s_table[(_crc ^ buffer[i]) & 0xFF] ^ (_crc >> 8);
        }
    }
}
