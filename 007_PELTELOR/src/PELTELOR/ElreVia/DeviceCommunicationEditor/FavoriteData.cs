/*
 * Mutable record for one favorite device or gateway: an identifier, optional key/value description
 * pairs, a tracking mode, a gateway Guid and an address. FavoritesModel turns each instance into a
 * FavoriteNode with one FavoriteChildNode per description pair, and the dialog hands the list back
 * through GetFavorites.
 */
using PELTELOR.ElreVia.DeviceObject;
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    internal class FavoriteData
    {
        private Guid _guidGateway = Guid.Empty;
        private string _stElreviaAddress = string.Empty;
        private string _stIdentifier = string.Empty;
        private List<Tuple<string, string>> _descriptions = new List<Tuple<string, string>>();
        private DeviceTrackingMode _mode = DeviceTrackingMode.NodeAddress;

        internal FavoriteData(string stIdentifier, List<Tuple<string, string>> descriptions, DeviceTrackingMode addDeviceMode, Guid guidGateway, string stElreviaAddress)
        {
            _stIdentifier = stIdentifier;
            // The list is stored by reference. FavoritesModel enumerates Descriptions without a
            // null check, so callers pass a list here, empty if there are no pairs.
            _descriptions = descriptions;
            _mode = addDeviceMode;
            _guidGateway = guidGateway;
            _stElreviaAddress = stElreviaAddress;
        }

        /// <summary>
        /// Descriptions stays an empty list and Gateway stays Guid.Empty, so the resulting node
        /// gets no child rows.
        /// </summary>
        internal FavoriteData(string stIdentifier, DeviceTrackingMode addDeviceMode, string stElreviaAddress)
        {
            _stIdentifier = stIdentifier;
            _mode = addDeviceMode;
            _stElreviaAddress = stElreviaAddress;
        }

        public Guid Gateway
        {
            get { return _guidGateway; }
            set { _guidGateway = value; }
        }
        public string ElreviaAddress
        {
            get { return _stElreviaAddress; }
            set { _stElreviaAddress = value; }
        }
        public string Identifier
        {
            get { return _stIdentifier; }
            set { _stIdentifier = value; }
        }
        public List<Tuple<string, string>> Descriptions
        {
            get { return _descriptions; }
            set { _descriptions = value; }
        }

        public DeviceTrackingMode AddDeviceMode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public override string ToString()
        {
            return Identifier;
        }

    }
}
