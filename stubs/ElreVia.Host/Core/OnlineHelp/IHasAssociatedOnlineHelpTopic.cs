// Stand-in for the IDE's interface of an object that names its own help topic or keyword.
namespace PELTELOR.ElreVia.Core.OnlineHelp
{
    public interface IHasAssociatedOnlineHelpTopic
    {
        string GetOnlineHelpUrl();
        string GetOnlineHelpKeyword();
    }
}
