// Stand-in for the IDE's XML helper (PELTELOR.ElreVia.Utilities).
using System.Xml;

namespace PELTELOR.ElreVia.Utilities
{
    public static class XmlHelper
    {
        /// <summary>Copies the content of the element the reader is on (without whitespace between
        /// nodes) to the writer; the reader is left on the element's end.</summary>
        public static void DumpInnerXml(XmlWriter writer, XmlReader reader)
        {
            if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement)
                return;
            int depth = reader.Depth;
            reader.Read();
            while (!reader.EOF && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth))
            {
                if (reader.NodeType == XmlNodeType.Whitespace || reader.NodeType == XmlNodeType.SignificantWhitespace)
                    reader.Read();
                else
                    writer.WriteNode(reader, true);
            }
            writer.Flush();
        }
    }
}
