// Stand-in for the IDE's export of a project's documentation as JSON (StandInJSONDocExport serves it).
namespace PELTELOR.ElreVia.DocExport
{
    public interface IJSONDocExport
    {
        /// <summary>Exports the documentation of the project into the folder and returns the JSON text.</summary>
        string Export(int nProjectHandle, string stFolder, Formatting formatting);
    }
}
