/*
 * Describes one CodeMeter server by name, with an optional runtime version and a check of that
 * version against a fixed minimum; only the exact name "localhost" counts as local.
 */
using System;

namespace LicenseManager
{
    public class CmServer
    {
        private Version _version;

        public CmServer(string ipAddress) : this(ipAddress, null)
        {
        }

        public CmServer(string ipAddress, Version version)
        {
            IpAddress = ipAddress;
            _version = version;
            if (ipAddress != "localhost")
            {
                IsRemote = true;
            }
            else
            {
                IsRemote = false;
            }
        }

        public string IpAddress
        {
            get;
        }

        public Version Version
        {
            get
            {
                return _version;
            }
        }

        public bool IsRemote
        {
            get;
        }

        /// <summary>
        /// False when no version is known; otherwise System.Version ordering applies, so 7.0 passes
        /// while 6.10 fails, because its undefined build and revision rank below 2000.202.
        /// </summary>
        public bool HasRequiredVersion
        {
            get
            {
                if (_version == null)
                {
                    return false;
                }

                var requiredMinimalCodeMeterVersion = new Version("6.10.2000.202");
                if (_version.CompareTo(requiredMinimalCodeMeterVersion) < 0)
                {
                    return false;
                }
                return true;
            }
        }
    }
}
