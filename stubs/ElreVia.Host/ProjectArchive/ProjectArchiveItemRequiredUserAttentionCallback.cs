// Stand-in for the IDE's OEM callback that decides the attention text of a project archive item.
namespace PELTELOR.ElreVia.ProjectArchive
{
    public delegate string ProjectArchiveItemRequiredUserAttentionCallback(string stLibraryName, string stFileName, bool bSelected, bool bSaveArchive, out bool bHandled);
}
