// Stand-in for the IDE's licence repository selection (PELTELOR.ElreVia.LicenseManagement): the
// update wizard calls the service to let the user pick licences of a ticket from the repository.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.LicenseManagement
{
    public delegate ILicenseRepositoryResult ILicenseRepositoryService();

    public interface ILicenseRepositoryResult
    {
        string TicketId { get; }
        bool MixedTicket { get; }
        IEnumerable<uint> FirmCodes { get; }
        IEnumerable<int> SelectedLicenseIds { get; }
        IEnumerable<int> UnselectedLicenseIds { get; }
    }
}
