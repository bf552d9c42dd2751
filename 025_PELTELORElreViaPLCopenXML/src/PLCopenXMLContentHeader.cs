using System;

namespace PELTELOR.ElreVia.PLCopenXML;

/// <summary>
/// The contentHeader element of a PLCopen XML file; values the file lacks are null.
/// </summary>
public class PLCopenXMLContentHeader
{
    public string? Name { get; set; }
    public string? Version { get; set; }
    public DateTime? ModificationDateTime { get; set; }
    public string? Organization { get; set; }
    public string? Author { get; set; }
    public string? Language { get; set; }
    public string? Comment { get; set; }
}
