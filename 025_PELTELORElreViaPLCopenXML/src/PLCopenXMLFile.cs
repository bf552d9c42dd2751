/*
 * Read takes in the whole text, parses it once and fills one instance. Header values come from the
 * attributes of fileHeader and contentHeader. Objects come from types/dataTypes and then
 * types/pous, each group in document order. ReadDataType and ReadPou build declaration text and
 * share VariableText, InitialValue and TypeText, which recurses for arrays and pointers. The
 * null-tolerant helpers Child, Children and Attr turn a missing element anywhere in a chain into
 * null or an empty sequence, so absent sections add nothing rather than throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using PELTELOR.ElreVia.PLCopenXML.Properties;

namespace PELTELOR.ElreVia.PLCopenXML;

/// <summary>
/// Reads a PLCopen XML (TC6) file: the file and content headers and the POUs and data types
/// under types, each turned into its IEC declaration; a POU's ST body is taken as written,
/// bodies in other languages stay empty. Element names are matched without their namespace,
/// so the schema versions read alike.
/// </summary>
internal class PLCopenXMLFile : IPLCopenXMLFile
{
    /// <summary>
    /// Private: instances come only from Read, which fills the headers and objects after
    /// construction.
    /// </summary>
    private PLCopenXMLFile(string path, string text)
    {
        Path = path;
        Text = text;
    }

    public string Path { get; }
    public string Text { get; }
    public PLCopenXMLFileHeader FileHeader { get; } = new PLCopenXMLFileHeader();
    public PLCopenXMLContentHeader ContentHeader { get; } = new PLCopenXMLContentHeader();
    public IList<IPLCopenXMLImportObject> Objects { get; } = new List<IPLCopenXMLImportObject>();

    /// <summary>Reads the file; a file that is no PLCopen XML project throws InvalidDataException.</summary>
    public static PLCopenXMLFile Read(string path)
    {
        // A missing or unreadable file throws its IO exception unchanged, not
        // InvalidDataException.
        string text = File.ReadAllText(path);
        XElement root;
        try
        {
            root = XDocument.Parse(text).Root;
        }
        catch (XmlException ex)
        {
            throw new InvalidDataException(path + " is no XML file: " + ex.Message, ex);
        }
        // Only the local name is compared, so a project element in any namespace passes.
        if (root == null || root.Name.LocalName != "project")
            throw new InvalidDataException(path + " is no PLCopen XML project.");

        var file = new PLCopenXMLFile(path, text);
        XElement fh = Child(root, "fileHeader");
        if (fh != null)
        {
            file.FileHeader.CompanyName = Attr(fh, "companyName");
            file.FileHeader.CompanyURL = Attr(fh, "companyURL");
            file.FileHeader.ProductName = Attr(fh, "productName");
            file.FileHeader.ProductVersion = Attr(fh, "productVersion");
            file.FileHeader.ProductRelease = Attr(fh, "productRelease");
            file.FileHeader.CreationDateTime = Date(Attr(fh, "creationDateTime"));
            file.FileHeader.ContentDescription = Attr(fh, "contentDescription");
        }
        XElement ch = Child(root, "contentHeader");
        // Without a contentHeader, every ContentHeader property stays null.
        if (ch != null)
        {
            file.ContentHeader.Name = Attr(ch, "name");
            file.ContentHeader.Version = Attr(ch, "version");
            file.ContentHeader.ModificationDateTime = Date(Attr(ch, "modificationDateTime"));
            file.ContentHeader.Organization = Attr(ch, "organization");
            file.ContentHeader.Author = Attr(ch, "author");
            file.ContentHeader.Language = Attr(ch, "language");
            // Comment is a child element, not an attribute; Value joins the text of all its
            // descendants.
            file.ContentHeader.Comment = Child(ch, "Comment")?.Value;
        }
        XElement types = Child(root, "types");
        // When types or dataTypes is missing, Children yields an empty sequence and the loop adds
        // nothing.
        foreach (XElement dataType in Children(Child(types, "dataTypes"), "dataType"))
            file.Objects.Add(ReadDataType(dataType));
        // Pous are added after all data types, so Objects lists data types first whatever their
        // order in the file.
        foreach (XElement pou in Children(Child(types, "pous"), "pou"))
            file.Objects.Add(ReadPou(pou));
        return file;
    }

    private static IPLCopenXMLImportObject ReadDataType(XElement dataType)
    {
        string name = Attr(dataType, "name") ?? string.Empty;
        // The first child element of baseType is the type; it is null when baseType is missing or
        // empty.
        XElement type = Child(dataType, "baseType")?.Elements().FirstOrDefault();
        var sb = new StringBuilder("TYPE " + name + " :\n");
        // Example: variables a of INT and b of BOOL with initial TRUE give "STRUCT", "    a :
        // INT;", "    b : BOOL := TRUE;", "END_STRUCT".
        if (type?.Name.LocalName == "struct")
        {
            sb.Append("STRUCT\n");
            foreach (XElement variable in Children(type, "variable"))
                sb.Append("    ").Append(VariableText(variable)).Append('\n');
            sb.Append("END_STRUCT\n");
        }
        else if (type?.Name.LocalName == "enum")
        {
            // Example: values red, and green with value 2, give "(red, green := 2);".
            IEnumerable<string> values = Children(Child(type, "values"), "value")
                .Select(v => Attr(v, "name") + (Attr(v, "value") != null ? " := " + Attr(v, "value") : string.Empty));
            sb.Append("(" + string.Join(", ", values) + ");\n");
        }
        else
        {
            // Any other base type becomes an alias such as "INT := 5;", with the initial value
            // read from the dataType element itself. A missing base type becomes BOOL.
            sb.Append(TypeText(type) + InitialValue(dataType) + ";\n");
        }
        sb.Append("END_TYPE\n");
        return new PLCopenXMLImportObject(name, Resources.ObjectType_DataType, true, sb.ToString(), string.Empty);
    }

    private static IPLCopenXMLImportObject ReadPou(XElement pou)
    {
        string name = Attr(pou, "name") ?? string.Empty;
        XElement itf = Child(pou, "interface");
        string kind, objectType;
        // A missing pouType attribute, or any value other than function and functionBlock, is read
        // as a program.
        switch (Attr(pou, "pouType"))
        {
            case "function":
                // A function without returnType is declared with BOOL, the default TypeText gives
                // for a null type.
                kind = "FUNCTION " + name + " : " + TypeText(Child(itf, "returnType")?.Elements().FirstOrDefault());
                objectType = Resources.ObjectType_Function;
                break;
            case "functionBlock":
                kind = "FUNCTION_BLOCK " + name;
                objectType = Resources.ObjectType_FunctionBlock;
                break;
            default:
                kind = "PROGRAM " + name;
                objectType = Resources.ObjectType_Program;
                break;
        }
        var sb = new StringBuilder(kind + "\n");
        foreach (XElement section in itf?.Elements() ?? Enumerable.Empty<XElement>())
        {
            string keyword;
            switch (section.Name.LocalName)
            {
                case "inputVars": keyword = "VAR_INPUT"; break;
                case "outputVars": keyword = "VAR_OUTPUT"; break;
                case "inOutVars": keyword = "VAR_IN_OUT"; break;
                case "localVars": keyword = "VAR"; break;
                case "tempVars": keyword = "VAR_TEMP"; break;
                case "externalVars": keyword = "VAR_EXTERNAL"; break;
                case "globalVars": keyword = "VAR_GLOBAL"; break;
                default: continue;
            }
            // Qualifiers are added in this fixed order and only for the exact text true, e.g. "VAR
            // CONSTANT RETAIN".
            if (Attr(section, "constant") == "true") keyword += " CONSTANT";
            if (Attr(section, "retain") == "true") keyword += " RETAIN";
            if (Attr(section, "persistent") == "true") keyword += " PERSISTENT";
            sb.Append(keyword).Append('\n');
            foreach (XElement variable in Children(section, "variable"))
                sb.Append("    ").Append(VariableText(variable)).Append('\n');
            sb.Append("END_VAR\n");
        }
        // Only an ST body is read; other languages or no body give an empty implementation. Value
        // joins all descendant text, so ST wrapped in an inner element is still read whole.
        string body = Child(Child(pou, "body"), "ST")?.Value ?? string.Empty;
        return new PLCopenXMLImportObject(name, objectType, false, sb.ToString(), body);
    }

    private static string VariableText(XElement variable)
    {
        // Example: address %IX0.0 gives "x AT %IX0.0 : BOOL;"; without an address the AT part is
        // left out.
        string address = Attr(variable, "address");
        return Attr(variable, "name") + (address != null ? " AT " + address : string.Empty) + " : "
            + TypeText(Child(variable, "type")?.Elements().FirstOrDefault()) + InitialValue(variable) + ";";
    }

    private static string InitialValue(XElement owner)
    {
        // Only simpleValue initial values are read; other kinds of initial value add no text.
        string value = Attr(Child(Child(owner, "initialValue"), "simpleValue"), "value");
        return value != null ? " := " + value : string.Empty;
    }

    /// <summary>The IEC text of a type element (elementary, derived, string, array, pointer).</summary>
    private static string TypeText(XElement type)
    {
        // A variable or array without a type element is therefore declared as BOOL.
        if (type == null)
            return "BOOL";
        switch (type.Name.LocalName)
        {
            case "derived":
                return Attr(type, "name");
            case "string":
            case "wstring":
                string length = Attr(type, "length");
                return type.Name.LocalName.ToUpperInvariant() + (length != null ? "(" + length + ")" : string.Empty);
            case "array":
                // Example: dimensions 0..9 and 1..3 over INT give ARRAY[0..9, 1..3] OF INT; a
                // nested base type recurses.
                IEnumerable<string> dims = Children(type, "dimension").Select(d => Attr(d, "lower") + ".." + Attr(d, "upper"));
                return "ARRAY[" + string.Join(", ", dims) + "] OF " + TypeText(Child(type, "baseType")?.Elements().FirstOrDefault());
            case "pointer":
                return "POINTER TO " + TypeText(Child(type, "baseType")?.Elements().FirstOrDefault());
            default:
                // Elementary types are written as their element name, e.g. <DINT/> gives DINT.
                return type.Name.LocalName;
        }
    }

    /// <summary>
    /// Returns null for a null parent, so lookups can chain through missing elements.
    /// </summary>
    private static XElement Child(XElement parent, string localName) => parent?.Elements().FirstOrDefault(e => e.Name.LocalName == localName);

    private static IEnumerable<XElement> Children(XElement parent, string localName) => parent?.Elements().Where(e => e.Name.LocalName == localName) ?? Enumerable.Empty<XElement>();

    private static string Attr(XElement element, string name) => element?.Attribute(name)?.Value;

    /// <summary>
    /// Only a well-formed XML date-time string yields a value; a missing or malformed one yields
    /// null rather than failing the read.
    /// </summary>
    private static DateTime? Date(string value)
    {
        if (value == null)
            return null;
        try
        {
            return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Unspecified);
        }
        catch (FormatException)
        {
            return null;
        }
    }
}
