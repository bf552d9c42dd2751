/*
 * Holds shared licensing constants, resolves license-server addresses from OEM customization with
 * a built-in fallback, and manages a private temporary folder. GetTemporaryAbsoluteFilename
 * creates files in that folder, made of the temp path, the product path component and a fixed
 * GUID, and DeleteTemporaryFiles empties and removes it. The two server properties read different
 * customization keys, and only DefaultLicenseServer trims trailing slashes.
 */
namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Windows.Forms;

    using PELTELOR.ElreVia.CodeMeter;
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.LicenseManagement;
    using PELTELOR.ElreVia.OptionStorage;
    using PELTELOR.ElreVia.Utilities;

    using Drawing = System.Drawing.Color;
    using Exception = System.Exception;
    using Regex = System.Text.RegularExpressions.Regex;
    using RegexOptions = System.Text.RegularExpressions.RegexOptions;

    /// <summary>
    /// Static members only; it is never instantiated here.
    /// </summary>
    internal class LicenseHelper
    {
        //--------------- Constants / Definitions --------

        // WARNING: take care to keep these in sync with the definitions used within the firmware!
        internal const uint FIRMCODE_RTS = 101599;
        internal const uint FIRMCODE_3S_ACCESS_PROTECTION = 101598;
        internal const uint FIRMCODE_3S_FEATURE_LICENSES = 101597;
        internal const uint FIRMCODE_3S_SOFTLICENSE = 5000304;
        internal const uint FIRMCODE_3S_UFC = 6000437;
        internal const uint PATCHPROTECTION_PRODUCTCODE = 13;

        internal const ushort SERVICE_GROUP_LICENSE = 122;
        internal const ushort COMMAND_GET_LICENSE_FILE_INFO = 0x0001;
        internal const ushort COMMAND_SET_LICENSE_FILE_INFO = 0x0002;

        internal const ushort TAG_LIC_FIRMCODES = 0x0010;
        internal const ushort TAG_LIC_FILE_NAME = 0x0011;
        internal const ushort TAG_LIC_SERVICE_RESULT = 0x0002;
        internal const ushort TAG_GLOBAL_ERROR = 0xff7f;

        internal const ushort ERROR_OK = 0x0000;
        internal const ushort ERROR_GENERAL_FAILURE = 0x0001;
        internal const ushort ERROR_NO_DONGLE = 0x0002;

        internal static readonly Drawing COLOR_EGG = Drawing.FromArgb(255, 255, 225);

        /// <summary>
        /// Names the temporary subfolder shared by GetTemporaryAbsoluteFilename and
        /// DeleteTemporaryFiles, so both must keep using this value.
        /// </summary>
        internal static readonly Guid GUID_DIRECTORY = new Guid("{1DDA4C30-5300-43F9-896B-D656AD766D59}");

        /// <summary>
        /// Groups three of the firm codes defined above into one array.
        /// </summary>
        internal static readonly uint[] FIRMCODES_3S = new uint[] { FIRMCODE_RTS, FIRMCODE_3S_ACCESS_PROTECTION, FIRMCODE_3S_FEATURE_LICENSES };

        internal static readonly string LICENSE_SERVER_3S = Strings.LicenseServer3S;

        internal static string DefaultLicenseServer
        {
            get
            {
                string license_server;
                if (((IEngine3)APEnvironment.Engine).OEMCustomization.HasValue("LicenseManager", "DefaultLicenseServer"))
                {
                    license_server = ((IEngine3)APEnvironment.Engine).OEMCustomization.GetStringValue("LicenseManager", "DefaultLicenseServer");
                }
                else
                {
                    license_server = LICENSE_SERVER_3S;
                }

                // Trailing slashes are trimmed so callers can append paths such as "/gateways/"
                // without producing a double slash.
                return license_server.TrimEnd('/');
            }
        }

        //--------------- Class Methods and Fields -------

        internal static string GetTemporaryAbsoluteFilename(string stFileName)
        {
            // Creates the folder on every call when it is missing, so the returned path can be
            // written at once. The file itself is not created.
            string stFullFilename = Path.Combine(Path.Combine(Path.GetTempPath(), ((IEngine3)APEnvironment.Engine).OEMCustomization.ProductPathComponent), GUID_DIRECTORY.ToString());
            FileSystemHelper.CreateDirectoryIfNotExisting(stFullFilename);
            return Path.Combine(stFullFilename, stFileName);
        }

        /// <summary>
        /// Reads a different customization key from DefaultLicenseServer and does not trim. If the
        /// configured value is not a string, the as cast yields null.
        /// </summary>
        internal static string LicenseServerDefault
        {
            get
            {
                if (((IEngine3)APEnvironment.Engine).OEMCustomization.HasValue("LicenseManager", "DeviceLicensingDefaultServer"))
                {
                    return ((IEngine3)APEnvironment.Engine).OEMCustomization.GetValue("LicenseManager", "DeviceLicensingDefaultServer") as string;
                }
                else
                {
                    return LICENSE_SERVER_3S;
                }
            }
        }

        internal static void DeleteTemporaryFiles()
        {
            try
            {
                string stTempDirectory = Path.GetTempPath();
                stTempDirectory = Path.Combine(stTempDirectory, ((IEngine3)APEnvironment.Engine).OEMCustomization.ProductPathComponent);
                stTempDirectory = Path.Combine(stTempDirectory, GUID_DIRECTORY.ToString());

                if (Directory.Exists(stTempDirectory))
                {
                    foreach (string stFileName in Directory.GetFiles(stTempDirectory))
                    {
                        // Clearing the attributes first lets read-only files be deleted.
                        AuthFile.SetAttributes(stFileName, FileAttributes.Normal);
                        AuthFile.Delete(stFileName);
                    }

                    // Removal is not recursive, so a subfolder makes it throw. That error, like
                    // any other here, only reaches the debug output.
                    Directory.Delete(stTempDirectory);
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("Error while cleaning temporary files: " + e.Message);
            }
        }
    }
}
