// Stand-in for the IDE's bit helper (PELTELOR.ElreVia.Utilities).
namespace PELTELOR.ElreVia.Utilities
{
    public static class BitHelper
    {
        public static void SetBit(ref uint value, int nBit, bool bSet)
        {
            if (bSet)
                value |= 1u << nBit;
            else
                value &= ~(1u << nBit);
        }
    }
}
