// Stand-in for the IDE's result of reading one watched value (PELTELOR.ElreVia.Core.Online).
namespace PELTELOR.ElreVia.Core.Online
{
    public class MonitoringReadResult
    {
        public MonitoringReadResult(byte[] value) { Value = value; }
        public byte[] Value { get; }
    }
}
