// Stand-in for the dongle vendor's API (namespace CodeMeter): the entries (firm items, product items) of a container.
namespace CodeMeter
{
    public class CmBoxEntry
    {
        public string FirmItemText { get; set; }
    }

    public class CmBoxEntry2
    {
        public enum Status
        {
            StatusNone,
            StatusExpired,
            StatusTransferBoundBack
        }

        public uint FirmCode { get; set; }
        public uint ProductCode { get; set; }
        public uint ProductItemRef { get; set; }
        public uint ModuleRef { get; set; }
        public uint LicenseQuantity { get; set; }
        public Status TransferStatus { get; set; }
        public CmTime ExpirationTime { get; set; }
        public CmTime TransferBorrowExpirationTime { get; set; }
        public ushort TransferBoxMask { get; set; }
        public uint TransferSerialNumber { get; set; }
        public byte[] TransferId { get; set; }
    }
}
