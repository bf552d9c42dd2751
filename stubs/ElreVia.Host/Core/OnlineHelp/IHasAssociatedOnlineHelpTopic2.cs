// Stand-in for the IDE's interface of an object that names several help topics.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core.OnlineHelp
{
    public interface IHasAssociatedOnlineHelpTopic2 : IHasAssociatedOnlineHelpTopic
    {
        IEnumerable<string> GetOnlineHelpUrls();
    }
}
