// Stand-in for the IDE's printable view (PELTELOR.ElreVia.Core.Printing): it makes a painter for (a
// range of) its content.
namespace PELTELOR.ElreVia.Core.Printing
{
    public interface IPrintable
    {
        IPrintPainter CreatePrintPainter(long nPosition, int nLength);
    }
}
