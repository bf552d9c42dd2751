// Stand-in for the IDE's alignment of a data tag's content in a tagged service frame
// (PELTELOR.ElreVia.Core.Online): AlignXY = the content starts at an offset that is Y modulo X.
namespace PELTELOR.ElreVia.Core.Online
{
    public enum ContentAlignment
    {
        Align40,
        Align42,
        Align80
    }
}
