// Stand-in for the dongle vendor's API (namespace CodeMeter): a time as seconds since 2000-01-01 UTC.
using System;

namespace CodeMeter
{
    public class CmTime
    {
        private static readonly DateTime s_epoch = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public CmTime()
        {
        }

        public CmTime(DateTime time)
        {
            SecondsSince01_01_2000 = (uint)Math.Max(0, (time.ToUniversalTime() - s_epoch).TotalSeconds);
        }

        public uint SecondsSince01_01_2000 { get; set; }

        public DateTime ToDateTime() => s_epoch.AddSeconds(SecondsSince01_01_2000);
    }

    public class CmTimeExtended : CmTime
    {
        public CmTimeExtended(DateTime time) : base(time)
        {
        }
    }
}
