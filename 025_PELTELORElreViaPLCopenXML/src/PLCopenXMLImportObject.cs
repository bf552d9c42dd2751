/*
 * Holds one importable object as values fixed by the constructor: its name, object type, whether
 * it is a data type, and its declaration and implementation text.
 */
namespace PELTELOR.ElreVia.PLCopenXML;

internal class PLCopenXMLImportObject : IPLCopenXMLImportObject
{
    public PLCopenXMLImportObject(string name, string objectType, bool bDataType, string declaration, string implementation)
    {
        Name = name;
        ObjectType = objectType;
        IsDataType = bDataType;
        Declaration = declaration;
        Implementation = implementation;
    }

    public string Name { get; }
    public string ObjectType { get; }
    public bool IsDataType { get; }
    public string Declaration { get; }
    public string Implementation { get; }
}
