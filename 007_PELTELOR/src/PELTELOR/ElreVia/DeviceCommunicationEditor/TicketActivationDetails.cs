namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    using System.Collections.Generic;

    /// <summary>
    /// What a ticket activation on a device container needs: the container, the ticket and the
    /// licences of the ticket (int ids of the older server, uint ids of the newer one).
    /// </summary>
    internal class TicketActivationDetails
    {
        public long ContainerHandle { get; set; }

        public string ContainerSerial { get; set; }

        public string TicketId { get; set; }

        public IEnumerable<int> LicenseIds { get; set; }

        public IEnumerable<uint> LicenseIds2 { get; set; }

        public IEnumerable<uint> FirmCodes { get; set; }

        public IDictionary<string, IEnumerable<uint>> ActIdToFirmCodes { get; set; }
    }
}
