// Stand-in for the IDE's exporter of runtime-system component files, version 4.
namespace PELTELOR.ElreVia.LanguageModelUtilities
{
    public interface IRTSComponentExporter4
    {
        bool UseOriginalTypeNames { get; set; }
    }
}
