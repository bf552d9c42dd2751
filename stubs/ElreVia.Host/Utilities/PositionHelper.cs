// Stand-in for the IDE's position helper: a position is a position id (a line of a text
// document) in the upper bits and a column offset in the lower 16 bits.
namespace PELTELOR.ElreVia.Utilities
{
    public static class PositionHelper
    {
        public static long CombinePosition(long lPositionId, short sOffset)
        {
            return (lPositionId << 16) + sOffset;
        }

        public static void SplitPosition(long lPosition, out long lPositionId, out short sOffset)
        {
            lPositionId = (lPosition + 0x8000) >> 16;
            sOffset = (short)(lPosition - (lPositionId << 16));
        }
    }
}
