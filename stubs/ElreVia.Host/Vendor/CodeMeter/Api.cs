// Stand-in for the dongle vendor's runtime API (namespace CodeMeter of WibuCmNET). There is no dongle
// runtime here: the local subsystem opens, but it knows no servers and no containers, holds no
// licences, and every transfer (borrow, return, receipt, import, clean-up) is refused with an error.
using System;

namespace CodeMeter
{
    public class Api
    {
        /// <summary>The error code of every refused call: no container, no licence.</summary>
        public const uint CmErrorNoMatchingEntry = 200;

        private uint _lastError;

        public string[] CmGetServers(CmGetServersOption option) => new string[0];

        /// <summary>Opens the local subsystem only; a licence, firm item or container is never found.</summary>
        public HCMSysEntry CmAccess(CmAccessOption mode, CmAccess access) => Open(access);

        public HCMSysEntry CmAccess2(CmAccessOption mode, CmAccess2 access) => Open(access);

        private HCMSysEntry Open(CmAccess access)
        {
            if (access != null && access.Ctrl == CodeMeter.CmAccess.Option.CM_ACCESS_SUBSYSTEM && string.IsNullOrEmpty(access.Servername))
                return new HCMSysEntry();
            _lastError = CmErrorNoMatchingEntry;
            return null;
        }

        public Version CmGetVersion(HCMSysEntry entry) => new Version(0, 0);

        public bool CmRelease(HCMSysEntry entry) => entry != null;

        public CmBoxInfo[] CmGetBoxes(HCMSysEntry entry, CmGetBoxesOption option) => new CmBoxInfo[0];

        public CmBoxEntry[] CmGetBoxContents(HCMSysEntry entry, CmGetBoxContentsOption option, uint firmCode, CmBoxInfo box) => new CmBoxEntry[0];

        public CmBoxEntry2[] CmGetBoxContents2(HCMSysEntry entry, CmGetBoxContentsOption option, uint firmCode, CmBoxInfo box) => new CmBoxEntry2[0];

        public object CmGetInfo(HCMSysEntry entry, CmGetInfoOption option)
        {
            switch (option)
            {
                case CmGetInfoOption.CM_GEI_NETINFO_CL: return new CmNetInfoCluster[0];
                case CmGetInfoOption.CM_GEI_NETINFO_USREXT: return new CmNetInfoUserExt[0];
                case CmGetInfoOption.CM_GEI_LTHISTORY: return new CmLtHistory[0];
                case CmGetInfoOption.CM_GEI_ENTRY_DATA: return new CmEntryData[0];
                default: return null;
            }
        }

        public uint CmGetLastErrorCode2() => _lastError;

        public bool CmLtCleanup(HCMSysEntry entry, CmLtCleanupOption option) => Refuse();

        public bool CmLtConfirmTransfer(HCMSysEntry entry, CmLtFlags flags, byte[] receipt) => Refuse();

        public bool CmLtImportUpdate(HCMSysEntry entry, CmLtFlags flags, byte[] update) => Refuse();

        public bool CmLtCreateReceipt(HCMSysEntry entry, CmLtFlags flags, CmLtRequest request, out byte[] receipt)
        {
            receipt = null;
            return Refuse();
        }

        public bool CmLtDoTransfer(HCMSysEntry entry, CmLtFlags flags, CmLtTransfer transfer, byte[] request, out byte[] response)
        {
            response = null;
            return Refuse();
        }

        public bool CmLtCreateContext(HCMSysEntry entry, CmLtFlags flags, CmLtRequest request, byte[] data, out byte[] context)
        {
            context = null;
            return Refuse();
        }

        private bool Refuse()
        {
            _lastError = CmErrorNoMatchingEntry;
            return false;
        }
    }
}
