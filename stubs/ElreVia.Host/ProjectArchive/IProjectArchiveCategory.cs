// Stand-in for the IDE's category of items that a project archive holds besides the project.
using System.Collections.Generic;
using System.IO;

namespace PELTELOR.ElreVia.ProjectArchive
{
    public interface IProjectArchiveCategory
    {
        string Name { get; }
        string Description { get; }
        bool SelectByDefault { get; }
        IEnumerable<string> GetArchiveItemIds(int nProjectHandle);
        string GetArchiveItemDisplayName(string stArchiveItemId);
        void SaveArchiveItem(int nProjectHandle, string stArchiveItemId, Stream stream);
        bool ExtractArchiveItem(string stProjectFilePath, string stArchiveItemId, Stream stream, IExtractProjectArchiveNotifyHandler notifyHandler);
        void FinishArchiveItems(string stProjectFilePath, string[] stArchiveItemIds);
    }
}
