// Stand-in for the IDE's project archive category with repository paths and item selection.
using System.IO;

namespace PELTELOR.ElreVia.ProjectArchive
{
    public interface IProjectArchiveCategory4 : IProjectArchiveCategory
    {
        bool ExtractArchiveItem(string stProjectFilePath, string stDeviceRepositoryPath, string stLibraryRepositoryPath, string stArchiveItemId, Stream stream, IExtractProjectArchiveNotifyHandler notifyHandler);
        void FinishArchiveItems(string stProjectFilePath, string stDeviceRepositoryPath, string stLibraryRepositoryPath, string[] stArchiveItemIds);
        bool IsArchiveItemSelectedByDefault(string archiveItemId, bool saveArchive);
        bool HandleArchiveItemSelectionChanging(string archiveItemId, bool selecting, bool saveArchive);
        void HandleArchiveItemSelectionChanged(string archiveItemId, bool selected, bool saveArchive);
        string GetRequiredUserAttention(string archiveItemId, bool selected, bool saveArchive);
    }
}
