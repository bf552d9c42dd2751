// Stand-in for the IDE's answer to the overwrite prompt of project archive extraction.
namespace PELTELOR.ElreVia.ProjectArchive
{
    public enum PromptOverwriteResult
    {
        ContinueOverwrite,
        StopOverwrite,
        Abort
    }
}
