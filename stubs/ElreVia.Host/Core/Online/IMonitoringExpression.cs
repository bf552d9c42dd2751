// Stand-in for the IDE's watched expression of an online application (PELTELOR.ElreVia.Core.Online):
// the variable, its last value and the value prepared for writing or forcing; declaration only.
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Core.Online
{
    public interface IMonitoringExpression
    {
        IVarRef VarRef { get; }
        /// <summary>The last value read from the device (raw bytes), or null.</summary>
        byte[] RawValue { get; set; }
        object PreparedValue { get; set; }
        byte[] PreparedRawValue { get; set; }
        bool Forced { get; set; }
    }
}
