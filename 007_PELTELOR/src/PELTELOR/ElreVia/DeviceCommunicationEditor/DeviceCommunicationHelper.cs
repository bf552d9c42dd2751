/*
 * Keeps favourite devices and gateways in the user option storage as tab-separated lines. It also
 * keeps an in-memory registry that maps new Guids to gateway addresses. SaveFavorites and
 * LoadFavorites share one field order: mode, gateway Guid, address, identifier, then key and value
 * pairs of the descriptions. AddGatewayWithDialogue registers a gateway that CreateFavoriteGateway
 * can turn into a favourite, and RemoveGateway drops it again.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    /// <summary>
    /// Creates the favourite entries of devices and gateways, and keeps the gateways registered.
    /// </summary>
    internal static class DeviceCommunicationHelper
    {
        /// <summary>The registered gateways (id, name).</summary>
        internal static readonly IDictionary<Guid, string> Gateways = new Dictionary<Guid, string>();

        private const string OPTION_KEY = "DeviceCommunicationEditor";

        /// <summary>Keeps the favourite devices (or gateways) in the user options, a line each: mode, gateway, address, identifier, then key and value of each description.</summary>
        internal static void SaveFavorites(IList<FavoriteData> favorites, bool bIsGateway)
        {
            List<string> lines = new List<string>();
            foreach (FavoriteData data in favorites)
            {
                // This order must match the indexes LoadFavorites reads: 0 mode, 1 gateway, 2
                // address, 3 identifier.
                List<string> fields = new List<string> { data.AddDeviceMode.ToString(), data.Gateway.ToString(), data.ElreviaAddress, data.Identifier };
                foreach (Tuple<string, string> description in data.Descriptions ?? new List<Tuple<string, string>>())
                {
                    fields.Add(description.Item1);
                    fields.Add(description.Item2);
                }
                // Tabs inside values become blanks and null becomes "", so each line splits back
                // into the same fields; a description "A\tB" is saved as "A B".
                lines.Add(string.Join("\t", fields.ConvertAll(f => (f ?? string.Empty).Replace('\t', ' '))));
            }
            // The whole array replaces the stored value. Gateways and devices use two separate
            // values under the same subkey.
            APEnvironment.OptionStorage.GetRootKey(OptionRoot.User).CreateSubKey(OPTION_KEY)[bIsGateway ? "FavoriteGateways" : "FavoriteDevices"] = lines.ToArray();
        }

        /// <summary>The favourites kept by SaveFavorites; none when there are none.</summary>
        internal static IList<FavoriteData> LoadFavorites(bool bIsGateway)
        {
            List<FavoriteData> favorites = new List<FavoriteData>();
            // "as string[]" yields null when the value is missing or of another type, and the loop
            // then runs over nothing.
            string[] lines = APEnvironment.OptionStorage.GetRootKey(OptionRoot.User).CreateSubKey(OPTION_KEY)[bIsGateway ? "FavoriteGateways" : "FavoriteDevices"] as string[];
            foreach (string line in lines ?? new string[0])
            {
                string[] fields = line.Split('\t');
                List<Tuple<string, string>> descriptions = new List<Tuple<string, string>>();
                // Pairs start after the four fixed fields, and an unpaired last field is dropped:
                // 7 fields give one pair from fields 4 and 5, and field 6 is skipped.
                for (int i = 4; i + 1 < fields.Length; i += 2)
                    descriptions.Add(Tuple.Create(fields[i], fields[i + 1]));
                // The FavoriteData arguments come in a different order from the stored fields. A
                // line with fewer than four fields, an unknown mode name or a malformed Guid
                // throws.
                favorites.Add(new FavoriteData(fields[3], descriptions, (DeviceTrackingMode)Enum.Parse(typeof(DeviceTrackingMode), fields[0]), new Guid(fields[1]), fields[2]));
            }
            return favorites;
        }

        internal static void RemoveGateway(Guid guidGateway)
        {
            // Remove returns false for an unknown id, which becomes an ArgumentException.
            if (!Gateways.Remove(guidGateway))
                throw new ArgumentException("Unknown gateway " + guidGateway + ".");
        }

        /// <summary>Asks for the address of a new gateway and registers it; null when cancelled.</summary>
        internal static Guid? AddGatewayWithDialogue()
        {
            using (AddDeviceForm form = new AddDeviceForm())
            {
                form.TrackingMode = DeviceTrackingMode.IP;
                // Cancelling, closing the form or leaving the trimmed address blank returns null
                // and registers nothing.
                if (form.ShowDialog(APEnvironment.FrameForm) != System.Windows.Forms.DialogResult.OK || form.Address.Length == 0)
                    return null;
                // Each call makes a new Guid, so adding the same address twice gives two entries.
                Guid guid = Guid.NewGuid();
                Gateways[guid] = form.Address;
                return guid;
            }
        }

        internal static FavoriteData CreateFavoriteGateway(Guid? guidGateway)
        {
            // A null or unregistered id gives null rather than an exception.
            if (guidGateway == null || !Gateways.TryGetValue(guidGateway.Value, out string stName))
                return null;
            // The address entered serves as both identifier and description value, labelled with
            // the IP/TCP mode text; the favourite's own address stays empty.
            List<Tuple<string, string>> descriptions = new List<Tuple<string, string>> { Tuple.Create(Strings.Mode_AddDevice_IP_TCP, stName) };
            return new FavoriteData(stName, descriptions, DeviceTrackingMode.IP, guidGateway.Value, string.Empty);
        }

        /// <summary>A favourite device found by the mode; the node address is kept as its address.</summary>
        internal static FavoriteData CreateBasicPlc(string stName, DeviceTrackingMode mode, string stNodeAddress)
        {
            string stModeText;
            switch (mode)
            {
                case DeviceTrackingMode.IP: stModeText = Strings.Mode_AddDevice_IP_TCP; break;
                case DeviceTrackingMode.NodeAddress: stModeText = Strings.Mode_AddDevice_NodeAddress; break;
                // Any mode other than IP and NodeAddress is labelled as found by name.
                default: stModeText = Strings.Mode_AddDevice_Name; break;
            }
            List<Tuple<string, string>> descriptions = new List<Tuple<string, string>> { Tuple.Create(stModeText, stName) };
            // A device favourite has no gateway, so Guid.Empty stands in its gateway field.
            return new FavoriteData(stName, descriptions, mode, Guid.Empty, stNodeAddress);
        }
    }
}
