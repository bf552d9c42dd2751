// Stand-in for the IDE's storage formats of a precompile set in an archive.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public enum PreCompileSetArchiveStorageFormat
    {
        LegacyVersion,
        Version2_3_5_15
    }
}
