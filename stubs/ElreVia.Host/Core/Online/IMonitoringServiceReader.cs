// Stand-in for the IDE's reader of a monitoring reply (PELTELOR.ElreVia.Core.Online); declaration only.
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Core.Online
{
    public interface IMonitoringServiceReader
    {
        int GetResultValueSize(IAddressInfo addressInfo);
    }
}
