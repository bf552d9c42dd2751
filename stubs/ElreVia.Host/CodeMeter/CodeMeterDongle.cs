// Stand-in for the IDE's dongle wrapper (PELTELOR.ElreVia.CodeMeter): one opened dongle or soft
// container. No container exists here, so opening one fails, and every update, return, request
// (context) file and installation is refused.
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.CodeMeter
{
    public class CodeMeterDongle : IDisposable
    {
        /// <summary>The refusal's error code: no container (never 201, which callers treat apart).</summary>
        public const int ErrorNoContainer = 200;

        internal const string NoContainer = "No dongle or soft container is connected.";

        private CodeMeterDongle()
        {
        }

        public static CodeMeterDongle CreateBySerialNumber(string serialNumber, bool readOnly)
        {
            throw new CodeMeterException(ErrorNoContainer, NoContainer + " (" + serialNumber + ")");
        }

        /// <summary>Updates the container's licences from a ticket; the answer is the error text.</summary>
        /// <summary>Opens the container that holds the product; none exists, so this fails.</summary>
        public static CodeMeterDongle FindByProductCode(uint firmCode, uint productCode, bool readOnly, bool includeInvalid)
        {
            throw new CodeMeterException(ErrorNoContainer, NoContainer + " (" + firmCode + ":" + productCode + ")");
        }

        public byte[] Encrypt(byte[] data)
        {
            throw new CodeMeterException(ErrorNoContainer, NoContainer);
        }

        /// <summary>Encrypts in place with the container's AES; without a container this fails.</summary>
        public static void EncryptAES(byte[] data, byte[] key, byte[] initVector)
        {
            throw new CodeMeterException(ErrorNoContainer, NoContainer);
        }

        public static string Update(string ticketId, string url, IEnumerable<uint> firmCodes, CodeMeterDongleInfo dongle) => NoContainer;

        /// <summary>Returns licences of a ticket to the server; the answer is the error text.</summary>
        public static string ReturnLicense(string ticketId, uint firmCode, string url, IList<int> licenseIds, CodeMeterDongleInfo dongle) => NoContainer;

        public CodeMeterLicenseInfo[] GetLicenses(uint[] firmCodes, bool includeInvalid)
        {
            throw new CodeMeterException(ErrorNoContainer, NoContainer);
        }

        public void CreateContextFile(uint[] firmCodes, string fileName)
        {
            throw new CodeMeterException(ErrorNoContainer, NoContainer);
        }

        public bool InstallUpdateFile(string fileName) => false;

        public void Blink()
        {
            throw new CodeMeterException(ErrorNoContainer, NoContainer);
        }

        public void Dispose()
        {
        }
    }
}
