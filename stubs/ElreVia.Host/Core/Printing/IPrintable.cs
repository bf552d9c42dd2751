// Stand-in for the IDE's printing (PELTELOR.ElreVia.Core.Printing): a view that can be printed.
namespace PELTELOR.ElreVia.Core.Printing
{
    public interface IPrintable
    {
        IPrintPainter CreatePrintPainter(long nPosition, int nLength);
    }
}
