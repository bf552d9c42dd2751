// Stand-in for the IDE's licence container interfaces (PELTELOR.ElreVia.LicenseManagement): a dongle,
// soft container, licence server or device container.
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.LicenseManagement
{
    public interface ILicenseContainer
    {
        bool CanBlink { get; }
        bool CanUpdateLicenses { get; }
        bool CanReturnLicense { get; }
        bool CanRestoreLicense { get; }
        bool CanBorrowLicense { get; }
        string DisplayName { get; }
        long Handle { get; }
        string SerialNumber { get; }
        bool Activate(string stUrl, string stTicketId, IEnumerable<uint> firmCodes, IEnumerable<int> licenseIds);
        void Blink();
        void CreateContextFile(IEnumerable<uint> firmCodes, string stFileName);
        bool InstallUpdateFile(string stFilename);
        bool ReturnLicense(string stTicketId, uint nFirmCode, string stUrl, IEnumerable<int> licenseIds);
    }

    public interface ILicenseContainer2 : ILicenseContainer
    {
        IEnumerable<uint> FirmCodes { get; }
        void CreateLicenseBackup(string licensePath, string ticketId, IOnlineDevice device);
        void RestoreLicense(string deviceSerial, string ticketId);
    }

    public interface ILicenseContainer3 : ILicenseContainer2
    {
        bool ActivateMixedTicket(IEnumerable<ILicenseActivationContext> activationContexts, IEnumerable<int> uncheckedLicenseIds);
        bool Activate(string stUrl, string stTicketId, IEnumerable<uint> firmCodes, IEnumerable<uint> licenseIds, IDictionary<string, IEnumerable<uint>> cmActIdToFirmCodes);
        bool ReturnLicense(string stTicketId, uint nFirmCode, string stUrl, IEnumerable<uint> licenseIds);
    }
}
