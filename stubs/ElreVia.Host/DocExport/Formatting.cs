// Stand-in for the IDE's formatting of the JSON documentation export.
namespace PELTELOR.ElreVia.DocExport
{
    public enum Formatting
    {
        None,
        Indented
    }
}
