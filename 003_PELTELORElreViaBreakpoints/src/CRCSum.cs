/*
 * Computes a CRC-32 checksum incrementally. The running value starts as all ones, and CRC32Update
 * folds bytes in through the shared reflected lookup table. CRC32Finish adds a last block and then
 * inverts the value.
 */
namespace PELTELOR.ElreVia.Breakpoints {
    public class CRCSum {
        static CRCTable _crcTable = new CRCTable();

        public CRCSum() {
        }

        uint uiCRCSum = 0xffffffff;

        public uint CRC32Finish(byte[] bBuffer, int iSize) {
            CRC32Update(bBuffer, iSize);
            uiCRCSum ^= 0xffffffff;
            return uiCRCSum;
        }

        public void CRC32Update(byte[] bBuffer, int iSize) {
            int i = 0; // index from memoryblock and lookuptable
            while (iSize-- > 0) {
                // Each byte is XORed with the low byte of the running sum to pick a table entry,
                // and the sum shifts right by 8, which is the reflected, LSB-first form. iSize
                // must not exceed bBuffer.Length.
                uiCRCSum = (uiCRCSum >> 8) ^ _crcTable[(uiCRCSum & 0xFF) ^ bBuffer[i]];
                i++;
            }
        }

        uint SWAP32u(uint uiValue) {
            return ((uiValue & 0xFF000000) >> 24) | ((uiValue & 0x00FF0000) >> 8)
                    | ((uiValue & 0x0000FF00) << 8) | ((uiValue & 0x000000FF) << 24);
        }
    }
}
