// Stand-in for the dongle vendor's API (namespace CodeMeter): licence transfer (borrow and return) requests, options and history.
namespace CodeMeter
{
    [System.Flags]
    public enum CmLtFlags
    {
        CM_LT_FLAG_PURGE = 0x1,
        CM_LT_FLAG_DEPORT_EXTTIME2 = 0x2
    }

    public enum CmLtCleanupOption
    {
        CmLtCleanupRemove
    }

    public class CmLtRequest
    {
        public uint FirmCode { get; set; }
    }

    public class CmLtTransfer
    {
        public enum Option
        {
            CmLtTransferAbregeLic
        }

        public Option Ctrl { get; set; }
        public CmTime BorrowExpirationTime { get; set; }
    }

    public class CmLtTransferOptions
    {
        public enum eTransferType
        {
            CM_LTTT_NONE,
            CM_LTTT_PLUS
        }

        public eTransferType TransferType { get; set; }
        public uint TransferDepth { get; set; }
        public uint MaxBorrowPeriod { get; set; }
    }

    public class CmLtHistory
    {
        public enum HistoryStatus
        {
            LicHistStatusNone,
            LicHistStatusBorrowed
        }

        public HistoryStatus Status { get; set; }
        public byte[] TransferId { get; set; }
    }
}
