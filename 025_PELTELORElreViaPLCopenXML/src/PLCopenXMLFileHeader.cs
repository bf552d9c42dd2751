using System;

namespace PELTELOR.ElreVia.PLCopenXML;

/// <summary>
/// The fileHeader element of a PLCopen XML file; attributes the file lacks are null.
/// </summary>
public class PLCopenXMLFileHeader
{
    public string? CompanyName { get; set; }
    public string? CompanyURL { get; set; }
    public string? ProductName { get; set; }
    public string? ProductVersion { get; set; }
    public string? ProductRelease { get; set; }
    public DateTime? CreationDateTime { get; set; }
    public string? ContentDescription { get; set; }
}
