// Stand-in for the IDE's callbacks while a project archive is extracted.
namespace PELTELOR.ElreVia.ProjectArchive
{
    public interface IExtractProjectArchiveNotifyHandler
    {
        PromptOverwriteResult PromptOverwrite(string stItem, string stDetails);
    }
}
