/*
 * Lists license containers and their licenses for device targets by opening an
 * RTSCommunicationManager on the context's online device. AcceptsTarget limits the provider to
 * device targets. GetAllContainer lists the dongle containers, and GetAllLicenses reads the
 * licenses of one container. Both are iterators that open and dispose their own manager, so the
 * device connection exists only while the returned sequence is being enumerated.
 */
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.LicenseManagement;
using PELTELOR.ElreVia.Online;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    [TypeGuid("{2786310C-E821-4623-8F02-2CC8DB30B5A1}")]
    class DeviceLicenseProvider : ILicenseProvider
    {
        public bool AcceptsTarget(ILicenseContext context)
        {
            if (context == null) {
                return false;
            }

            return context.Target == LicenseTarget.Device;
        }

        public IEnumerable<LicenseManagement.ILicenseContainer> GetAllContainer(ILicenseContext context)
        {
            // A device that does not implement IOnlineDevice5 yields an empty sequence instead of
            // an error.
            if (!(context.OnlineDevice is IOnlineDevice5)) {
                yield break;
            } else {
                using (RTSCommunicationManager manager = new RTSCommunicationManager((IOnlineDevice5)context.OnlineDevice)) {
                    // The out argument replaces the _donglesToFirmCodes field with the map built
                    // while the dongles are read.
                    var licenses = AutomaticRuntimeLicenseActivationPerformer.GetDongleInformation(manager, context, out _donglesToFirmCodes);

                    foreach (var l in licenses) {
                        yield return l;
                    }
                }
            }
        }

        public IEnumerable<LicenseManagement.ILicenseInfo> GetAllLicenses(ILicenseContext context, ILicenseContainer container)
        {
            // The context's device must be an IOnlineDevice5, or this cast throws on the first
            // enumeration step.
            using (RTSCommunicationManager manager = new RTSCommunicationManager((IOnlineDevice5)context.OnlineDevice)) {
                IList<LicenseItem> license = manager.ReadLicenses(container.Handle, out _);

                foreach (LicenseItem l in license) {
                    yield return new DeviceLicenseInfoWrapper(l);
                }
            }
        }

        private IDictionary<ILicenseContainer, HashSet<uint>> _donglesToFirmCodes = new LDictionary<ILicenseContainer, HashSet<uint>>();
    }
}
