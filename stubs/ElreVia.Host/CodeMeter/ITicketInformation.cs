// Stand-in for the IDE's licence-server client (PELTELOR.ElreVia.CodeMeter): what the server tells
// of a ticket. The stand-in server never answers, so these are never filled.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.CodeMeter
{
    public interface ITicketInformation
    {
        bool TempBlocked { get; }
        IList<ITicketLicense> TicketLicenses { get; }
        IDictionary<string, IEnumerable<uint>> CmActIdToFirmCodes { get; }
    }

    public interface ITicketLicense
    {
        string Name { get; }
        string Url { get; }
        bool CanBeActivated { get; }
        uint TicketLicenseId2 { get; }
        string TicketIdentificationExt { get; }
        IEnumerable<ILicensingSystem> LicensingSystems { get; }
        IEnumerable<ITicketActivation> Activations { get; }
    }

    public interface ILicensingSystem
    {
        uint FirmCode { get; }
        IList<IActivationScheme> ActivationSchemes { get; }
    }

    public interface IActivationScheme
    {
        string CmActId { get; }
    }

    public interface ITicketActivation
    {
        string ActivationDate { get; }
        string CmBoxSerial { get; }
    }
}
