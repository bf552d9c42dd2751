// Stand-in for the IDE's dongle wrapper (PELTELOR.ElreVia.CodeMeter): the description of a connected
// dongle or soft container. The stand-in runtime reports none.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.CodeMeter
{
    public class CodeMeterDongleInfo
    {
        public string ID { get; set; }
        public string SerialNumber { get; set; }
        public string DisplayName { get; set; }
        public bool IsHardDongle { get; set; }
        public IEnumerable<uint> FirmCodes { get; set; } = new uint[0];
    }
}
