namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using PELTELOR.ElreVia.CodeMeter;
    using PELTELOR.ElreVia.Core.Online;
    using PELTELOR.ElreVia.LicenseManagement;
    using PELTELOR.ElreVia.Utilities;

    /// <summary>
    /// The device side of the licence manager: lists a device's dongles as containers and activates a
    /// ticket on one (context from the device, update from the licence server, update to the device).
    /// </summary>
    internal static class AutomaticRuntimeLicenseActivationPerformer
    {
        /// <summary>
        /// The device's containers of the context's kind (dongles, else soft containers) with their firm
        /// codes. A device without any dongle has no containers.
        /// </summary>
        internal static IEnumerable<ILicenseContainer> GetDongleInformation(RTSCommunicationManager manager, ILicenseContext context, out IDictionary<ILicenseContainer, HashSet<uint>> donglesToFirmCodes)
        {
            donglesToFirmCodes = new LDictionary<ILicenseContainer, HashSet<uint>>();
            IList<DongleItem> dongles;
            try
            {
                bool bDeviceAvailable;
                dongles = manager.ReadListOfDongles(out bDeviceAvailable);
            }
            catch (Exception ex) when (ex.Message == Strings.Lic_NoDongleFoundOnDevice)
            {
                return Enumerable.Empty<ILicenseContainer>();
            }

            var containers = new List<ILicenseContainer>();
            foreach (DongleItem dongle in dongles)
            {
                bool bError;
                bool bHardDongle = dongle.IsHardDongle(out bError);
                if (bHardDongle != (context.Container == LicenseContainer.Dongle))
                {
                    continue;
                }

                var container = new DeviceLicenseContainer(dongle, (IOnlineDevice5)context.OnlineDevice);
                containers.Add(container);
                donglesToFirmCodes[container] = new HashSet<uint>(container.FirmCodes);
            }

            return containers;
        }

        /// <summary>
        /// Reads the container's context from the device, has the licence server activate the ticket's
        /// licences on it, installs the server's update on the device and keeps a backup of it.
        /// </summary>
        internal static void ActivateRegularTicket(TicketActivationDetails details, RTSCommunicationManager comManager, CmCommunicationManager cmComManager, IOnlineDevice5 onlineDevice, ILicenseContainer container)
        {
            bool bDeviceAvailable;
            IEnumerable<uint> rtsFirmCodes;
            string stContextFile = comManager.CreateContextFile(details.ContainerHandle, new HashSet<uint>(details.FirmCodes ?? Enumerable.Empty<uint>()), out bDeviceAvailable, out rtsFirmCodes);
            if (string.IsNullOrEmpty(stContextFile) || !AuthFile.Exists(stContextFile))
            {
                throw new ActivationFailedException(Strings.Lic_UploadFailed);
            }

            string stContext = AuthFile.ReadAllText(stContextFile, Encoding.ASCII);
            IEnumerable<uint> licenseIds = details.LicenseIds2 ?? (details.LicenseIds ?? Enumerable.Empty<int>()).Select(id => (uint)id);
            string stUpdate;
            cmComManager.ActivateTicket(details.TicketId, licenseIds, rtsFirmCodes ?? details.FirmCodes, stContext, out stUpdate);

            string stUpdateFile = LicenseHelper.GetTemporaryAbsoluteFilename(details.ContainerSerial + ".WibuCmRaU");
            AuthFile.WriteAllText(stUpdateFile, stUpdate);
            comManager.ActivateUpdatedContextFile(stUpdateFile, details.ContainerHandle, out bDeviceAvailable);
            (container as ILicenseContainer2)?.CreateLicenseBackup(stUpdateFile, details.TicketId, onlineDevice);
        }
    }
}
