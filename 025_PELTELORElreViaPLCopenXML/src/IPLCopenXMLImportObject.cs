namespace PELTELOR.ElreVia.PLCopenXML;

/// <summary>
/// An object of a PLCopen XML file that can be imported: a POU or a data type, with its IEC
/// declaration and (for a POU) its ST body.
/// </summary>
public interface IPLCopenXMLImportObject
{
    string Name { get; }

    /// <summary>The kind shown to the user, e.g. "Program" or "Data type".</summary>
    string ObjectType { get; }

    bool IsDataType { get; }

    string Declaration { get; }

    string Implementation { get; }
}
