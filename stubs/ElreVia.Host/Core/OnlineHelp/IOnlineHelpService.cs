// Stand-in for the IDE's online help service interface (PELTELOR.ElreVia.Core.OnlineHelp); part
// 023's OnlineHelpService implements it.
namespace PELTELOR.ElreVia.Core.OnlineHelp
{
    public interface IOnlineHelpService
    {
        void ShowIndex();
        void ShowContents();
        void ShowSearch();
        void ShowIndexResult(string stKeyword);
        void ShowHomepage();
        void ShowTopic(string stUrl);
    }
}
