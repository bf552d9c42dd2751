using System.Collections.Generic;

namespace PELTELOR.ElreVia.PLCopenXML;

/// <summary>
/// A PLCopen XML file as read: its headers, its text and the objects it holds.
/// </summary>
public interface IPLCopenXMLFile
{
    string Path { get; }
    string Text { get; }
    PLCopenXMLFileHeader FileHeader { get; }
    PLCopenXMLContentHeader ContentHeader { get; }
    IList<IPLCopenXMLImportObject> Objects { get; }
}
