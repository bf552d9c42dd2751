// Stand-in for the IDE's XML archive reader: the stand-in has one XML archive format, which the
// compact reader reads.
namespace PELTELOR.ElreVia.Core.Components
{
    [TypeGuid("{0062BBB3-1CC2-4e64-B515-CAB76C9F7EBB}")]
    public class XmlArchiveReader : CompactXmlArchiveReader
    {
    }
}
