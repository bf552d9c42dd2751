/*
 * Reads CodeMeter license data through the CodeMeter API and moves licenses between a server
 * container and a client container for the fixed firm code 6000437u. Listing starts from
 * ListAllServers, which puts localhost first and adds remote servers on request. Each server's
 * containers are then read for license entries, which can be enriched with network usage counts
 * and user names. Borrowing and returning follow the same exchange: the client side creates a
 * request, the server license performs the transfer, the resulting update is imported into the
 * client container, and a receipt from the client is confirmed on the server. Expired or returned
 * entries are then removed from the client container. The helpers that wrap a CodeMeter transfer
 * call release the handle they were given before throwing on failure.
 */
using PELTELOR.ElreVia.CodeMeter;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LicenseManagement;
using PELTELOR.ElreVia.Utilities;
using CodeMeter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LicenseManager
{
    internal class BorrowManager
    {
        /// <summary>
        /// The only state of the class: one CodeMeter API object through which every handle is
        /// opened, queried and released, and from which the last error code is read right after a
        /// failed call.
        /// </summary>
        Api _cmApi = new Api();

        #region License Management
        /// <summary>
        /// Lists all available CodeMeter Servers. If no IP-Address is specified, localhost is the default.
        /// </summary>
        /// <returns>The IP-Adresses of all visible CodeMeter Server.</returns>
        private IList<CmServer> ListAllServers(bool includeRemoteServers)
        {
            // step 1: create list of local and remote servers
            var allServerStrings = new List<string>();
            // Collects only servers that answered with a version, in the order of
            // allServerStrings; because a failing localhost rethrows, localhost is always the
            // first entry of a returned list.
            var cmServers = new List<CmServer>();


            //localhost is always available
            allServerStrings.Add("localhost");
            
            // check settings if remote servers should be included.
            if (includeRemoteServers)
            {
                // get all remote servers, visible to this machine
                foreach (var remoteServer in _cmApi.CmGetServers((CmGetServersOption)96))
                {
                    // Remote names are appended in the order CmGetServers returns them, after
                    // localhost.
                    allServerStrings.Add(remoteServer);
                }
            }

            // step 2: iterate through all servers and get all required information
            foreach (var serverString in allServerStrings)
            {
                // GetHandleSubsystem throws when a server cannot be reached; an unreachable
                // remote server is skipped, while a failing localhost still fails the listing.
                try
                {
                    // A short-lived subsystem handle is opened only to read the server's version
                    // and is released before the next server is tried.
                    var hcmseSubsystem = GetHandleSubsystem(new CmServer(serverString));
                    var fullVersion = _cmApi.CmGetVersion(hcmseSubsystem);
                    _cmApi.CmRelease(hcmseSubsystem);

                    // The version read here is what CmServer.HasRequiredVersion compares against
                    // its minimum.
                    cmServers.Add(new CmServer(serverString, fullVersion));
                }
                catch (Exception)
                {
                    if (serverString == "localhost")
                    {
                        throw;
                    }
                }
            }

            return cmServers;
        }

        /// <summary>
        /// Opens a subsystem-level handle for the given server: local access only for the literal
        /// name "localhost", network access with the server name for anything else. Throws instead
        /// of returning null, so callers treat an unreachable server as an exception.
        /// </summary>
        private HCMSysEntry GetHandleSubsystem(CmServer server)
        {

            var tmpAccess = CodeMeterHelper.CreateSecureCmAccess2();
            tmpAccess.Ctrl = CmAccess.Option.CM_ACCESS_SUBSYSTEM;
            var mode = CmAccessOption.CM_ACCESS_LOCAL;
            if (server.IpAddress != "localhost")
            {
                mode = CmAccessOption.CM_ACCESS_NET;
                tmpAccess.Servername = server.IpAddress;
            }
            var hcmseSubsystem = _cmApi.CmAccess2(mode, tmpAccess);
            if (hcmseSubsystem == null)
            {
                throw new Exception("Subsystem Access Failed.");
            }
            return hcmseSubsystem;
        }

        /// <summary>
        /// Lists all available CodeMeter Licenses on all local and remote Servers.
        /// </summary>
        /// /// <param name="includeRemoteServers">true if remote servers should be taken into account.</param>
        /// <returns>A tuple containing user information and license information for all available user license.</returns>
        public IList<CmLicense> ListAllLicenses(bool includeRemoteServers, bool includeUserInformation, CmContainer cmContainer)
        {
            // step 1: iterate through all servers and get all required licenses
            var cmServers = ListAllServers(includeRemoteServers);
            // Per-server results are concatenated in server order, localhost first; a server whose
            // read fails contributes only what was read before the failure, because
            // ListLicensesSingleServer swallows the error.
            IList<CmLicense> cmLicenses = new List<CmLicense>();
            foreach (var cmServer in cmServers)
            {
                cmLicenses.AddRange(ListLicensesSingleServer(cmServer, includeUserInformation, cmContainer));
            }
            return cmLicenses;
        }

        /// <summary>
        /// Gets all licenses from a single server
        /// </summary>
        /// <param name="server">The server which contains the requested containers</param>
        /// <param name="includeUserInformation">Should we check for used and borrowed licenses?</param>
        /// <param name="cmContainer">An optional filter to get the licenses of a single container</param>
        /// <returns></returns>
        public IList<CmLicense> ListLicensesSingleServer(CmServer server, bool includeUserInformation, CmContainer cmContainer)
        {
            // Filled by ListLicensesSingleContainer and updated in place by
            // GetCurrentUsageInformation; on any exception the caller still receives the entries
            // gathered up to that point.
            List<CmLicense> cmLicenses = new List<CmLicense>();
            try
            {
                //need highest access because everything beneath could fail
                var hcmseSubsystem = GetHandleSubsystem(server);

                // step 2: iterate through all containers
                foreach (var boxInfo in _cmApi.CmGetBoxes(hcmseSubsystem, CmGetBoxesOption.CM_GET_NET_LOCALITY))
                {
                    // if a container was specified, only get licenses of that container
                    if (cmContainer == null ||
                        (cmContainer.Mask == boxInfo.BoxMask && cmContainer.Serial == boxInfo.SerialNumber))
                    {
                        // A null cmContainer matches every box; otherwise both values must be
                        // equal, e.g. a filter with mask 3 and serial 1234 only matches a box
                        // reporting mask 3 and serial 1234.
                        ListLicensesSingleContainer(server, hcmseSubsystem, cmLicenses, boxInfo);
                    }
                }

                // step 3: determine the current status of the licenses (used, borrowed)
                if (includeUserInformation)
                {
                    // Usage info is applied after all containers are read, because it matches
                    // against the complete list of this server's licenses using the same subsystem
                    // handle.
                    GetCurrentUsageInformation(cmLicenses, hcmseSubsystem);
                }

                _cmApi.CmRelease(hcmseSubsystem);
            }
            catch (Exception)
            {
                //this method is called in OLC an on the automatic refresh service, so unexpected exceptions would lead do a check exception id preferences dialog -> bad idea!
            }
            return cmLicenses.ToArray();
        }


        /// <summary>
        /// Adds one CmLicense per usable entry of the box to cmLicenses. Each entry is opened with
        /// its own read-only license handle to read transfer options, box entry and entry data, and
        /// that handle is released before the entry is turned into a CmLicense.
        /// </summary>
        private void ListLicensesSingleContainer(CmServer server, HCMSysEntry hcmseSystem, List<CmLicense> cmLicenses, CmBoxInfo boxInfo)
        {
            // step 4: iterate through all CmContainers get every entry, filter by FirmCode 6000437
            foreach (var cmBoxContent in _cmApi.CmGetBoxContents2(hcmseSystem, CmGetBoxContentsOption.CM_GBCO_INFO_ITEMS | CmGetBoxContentsOption.CM_GBCO_INFO_LICENSE, 6000437u, boxInfo))
            {
                // Entries with firm code 0 or product code 0, and entries whose transfer status is
                // StatusTransferBoundBack, are skipped without opening a handle.
                if (cmBoxContent.FirmCode != 0 && cmBoxContent.ProductCode != 0 && cmBoxContent.TransferStatus != CmBoxEntry2.Status.StatusTransferBoundBack)
                {

                    // The access is narrowed to this one entry by box mask, serial number, firm
                    // code, product code and product item reference.
                    var cmAccess = CodeMeterHelper.CreateSecureCmAccess2();
                    cmAccess.Servername = server.IpAddress;
                    cmAccess.BoxMask = boxInfo.BoxMask;
                    cmAccess.SerialNumber = boxInfo.SerialNumber;
                    cmAccess.FirmCode = cmBoxContent.FirmCode;
                    cmAccess.ProductCode = cmBoxContent.ProductCode;
                    cmAccess.ProductItemReference = cmBoxContent.ProductItemRef;
                    // INTERATTR and READONLY are ORed onto the flags already set by
                    // CreateSecureCmAccess2 rather than replacing them.
                    cmAccess.Ctrl = cmAccess.Ctrl | CmAccess.Option.CM_ACCESS_INTERATTR;
                    cmAccess.Ctrl = cmAccess.Ctrl | CmAccess.Option.CM_ACCESS_READONLY;

                    var mode = CmAccessOption.CM_ACCESS_LOCAL;
                    if (server.IpAddress != "localhost")
                    {
                        mode = CmAccessOption.CM_ACCESS_NET;
                        cmAccess.Servername = server.IpAddress;
                    }

                    // A null handle means the entry could not be opened; it is then left out of
                    // the result without an error.
                    var hcmseLicense = _cmApi.CmAccess2(mode, cmAccess);
                    if (hcmseLicense != null)
                    {
                        // If the transfer info is not a CmLtTransferOptions the cast yields null,
                        // which the borrow check below treats as a standard license.
                        var cmLtOptions = _cmApi.CmGetInfo(hcmseLicense, CmGetInfoOption.CM_GEI_TRANSFER) as CmLtTransferOptions;
                        var moduleInfo = _cmApi.CmGetInfo(hcmseLicense, CmGetInfoOption.CM_GEI_BOX_ENTRY) as CmBoxEntry2;
                        var entryData = _cmApi.CmGetInfo(hcmseLicense, CmGetInfoOption.CM_GEI_ENTRY_DATA) as CmEntryData[];


                        if (moduleInfo.ProductItemRef != moduleInfo.ModuleRef)
                        {
                            // The handle has to be released here, since continue skips the release
                            // further down.
                            _cmApi.CmRelease(hcmseLicense);
                            //filter un-activated licenses. This is based on the CodeMeter technical support telling us
                            //that licenses that never were activated equally to licenses returned to the license server.
                            continue;
                        }

                        // Worked case: transfer type CM_LTTT_PLUS with TransferDepth 1 and a zero
                        // TransferBorrowExpirationTime gives BorrowServer with maxBorrowTime set
                        // to MaxBorrowPeriod; the same entry with a non-zero expiration ends as
                        // BorrowClient but keeps that maxBorrowTime. An entry meeting neither
                        // condition stays StandardLicense with 0.
                        var licenseBorrowType = CmLicenseBorrowType.StandardLicense;
                        var maxBorrowTime = 0u;

                        // initially check if this license can be borrowed
                        if (cmLtOptions != null &&
                            cmLtOptions.TransferType == CmLtTransferOptions.eTransferType.CM_LTTT_PLUS &&
                            cmLtOptions.TransferDepth > 0)
                        {
                            licenseBorrowType = CmLicenseBorrowType.BorrowServer;
                            maxBorrowTime = cmLtOptions.MaxBorrowPeriod;
                        }

                        // if it can be borrowed, check if it is a client or server license
                        if (cmBoxContent.TransferBorrowExpirationTime.SecondsSince01_01_2000 != 0)
                        {
                            // The expiration test uses cmBoxContent from the box listing and runs
                            // after the server test, so a non-zero borrow expiration always wins,
                            // even over a transferable entry.
                            licenseBorrowType = CmLicenseBorrowType.BorrowClient;
                        }

                        // step 5: determine how many client licenses have been borrowed
                        var borrowCount = 0u;
                        // Only server-side entries get a history count; client and standard
                        // licenses keep borrowCount 0.
                        if (licenseBorrowType == CmLicenseBorrowType.BorrowServer)
                        {
                            borrowCount = GetAmountOfBorrowedLicenses(hcmseLicense);
                        }
                        _cmApi.CmRelease(hcmseLicense);

                        // customer stays empty when no CM_GE_USERDATA entry exists; if several
                        // exist, the last one in entryData wins.
                        var customer = "";
                        foreach (var item in entryData)
                        {
                            if (CmConvert.ToGlobalEntryOption(item.Ctrl) == GlobalEntryOption.CM_GE_USERDATA)
                            {
                                // The first DataLen bytes are decoded as UTF-16.
                                customer = System.Text.Encoding.Unicode.GetString(item.Data, 0, (int)item.DataLen);
                            }
                        }

                        // The container version is built from the box's major and minor only, e.g.
                        // major 3 and minor 1 give 3.1, with build and revision undefined.
                        var fullVersion = new Version(boxInfo.MajorVersion, boxInfo.MinorVersion);
                        // step 1: add new license information with default values
                        var newLicense = new CmLicense(new CmContainer(GetContainerName(boxInfo), boxInfo.BoxMask, boxInfo.SerialNumber, server, fullVersion),
                                                      moduleInfo.FirmCode, moduleInfo.ProductCode, moduleInfo.ProductItemRef, moduleInfo.LicenseQuantity, licenseBorrowType, maxBorrowTime, customer, borrowCount);
                        // Both times come from moduleInfo, the handle's box entry, whereas the
                        // borrow type decision above used cmBoxContent from the listing.
                        newLicense.SetBorrowExpirationTime(moduleInfo.TransferBorrowExpirationTime);
                        newLicense.SetExpirationTime(moduleInfo.ExpirationTime);
                        cmLicenses.Add(newLicense);

                    }
                }
            }
        }

        /// <summary>
        /// Returns the FirmItemText of the box's first entry listed with firm code filter 0, or an
        /// empty string if boxInfo is null, the box cannot be opened, or it has no entries. It uses
        /// local access through CmAccess whatever server the box was found on.
        /// </summary>
        private string GetContainerName(CmBoxInfo boxInfo)
        {
            var containerName = string.Empty;
            if (boxInfo != null)
            {
                var tmpAccess = CodeMeterHelper.CreateSecureCmAccess();
                // Ctrl is assigned, not ORed, so the flags here replace any set by
                // CreateSecureCmAccess.
                tmpAccess.Ctrl = CmAccess.Option.CM_ACCESS_READONLY | CmAccess.Option.CM_ACCESS_IGNORERESERVED;
                tmpAccess.FirmCode = 0;
                tmpAccess.BoxInfo = boxInfo;

                HCMSysEntry hcmSystem = _cmApi.CmAccess(CmAccessOption.CM_ACCESS_LOCAL, tmpAccess);
                if (hcmSystem != null)
                {
                    CmBoxEntry[] boxContent = _cmApi.CmGetBoxContents(hcmSystem, CmGetBoxContentsOption.CM_GBCO_INFO_ITEMS | CmGetBoxContentsOption.CM_GBCO_INFO_LICENSE, 0, boxInfo);
                    // Released right after the listing; only the returned array is used
                    // afterwards.
                    _cmApi.CmRelease(hcmSystem);
                    if (boxContent.Length != 0)
                    {
                        containerName = boxContent[0].FirmItemText;
                    }
                }
            }
            return containerName;
        }

        /// <summary>
        /// Counts history entries whose status is LicHistStatusBorrowed, e.g. three entries of
        /// which two have that status give 2. The handle stays open and is released by the caller.
        /// </summary>
        private uint GetAmountOfBorrowedLicenses(HCMSysEntry hcmseLicense)
        {
            var borrowHistory = _cmApi.CmGetInfo(hcmseLicense, CmGetInfoOption.CM_GEI_LTHISTORY) as CmLtHistory[];
            var borrowCount = 0u;
            foreach (var historyEntry in borrowHistory)
            {
                if (historyEntry.Status == CmLtHistory.HistoryStatus.LicHistStatusBorrowed)
                {
                    borrowCount += 1;
                }
            }
            return borrowCount;
        }

        /// <summary>
        /// Both network info lists are read once per call from the subsystem handle and matched to
        /// each license by product item reference, serial, mask and firm code. For every matching
        /// cluster the totals and the distinct user labels are written into the license; when
        /// several clusters match, the last one's values remain.
        /// </summary>
        private void GetCurrentUsageInformation(List<CmLicense> licenses, HCMSysEntry hcmseSystem)
        {
            var netInfoCluster = _cmApi.CmGetInfo(hcmseSystem, CmGetInfoOption.CM_GEI_NETINFO_CL) as CmNetInfoCluster[];
            var usrExtInfo = _cmApi.CmGetInfo(hcmseSystem, CmGetInfoOption.CM_GEI_NETINFO_USREXT) as CmNetInfoUserExt[];
            foreach (var license in licenses)
            {
                foreach (var cluster in netInfoCluster)
                {
                    if (license.ProductItemReference == cluster.ProductItemRef && license.Serial == cluster.Serial &&
                    license.Mask == cluster.Mask && license.FirmCode == cluster.FirmCode)
                    {
                        var usernames = new List<string>();
                        foreach (var netInfo in usrExtInfo)
                        {
                            if (license.ProductItemReference == netInfo.ProductItemRef && license.Serial == netInfo.Serial &&
                    license.Mask == netInfo.Mask && license.FirmCode == netInfo.FirmCode)
                            {
                                // Labels have the form name(address), e.g. user U at client
                                // address A gives "U(A)"; Distinct below collapses repeated
                                // sessions with the same label.
                                usernames.Add($"{netInfo.Credential.Username}({netInfo.ClientAddress})");
                            }
                        }
                        var totalLicenses = cluster.TotalLicenses;
                        var usedLicenses = cluster.UsedLicenses;
                        var freeLicenses = cluster.FreeLicenses;

                        license.SetLicenseStatus(totalLicenses, freeLicenses, usernames.Distinct().ToArray(), usedLicenses);
                    }
                }
            }
        }
        #endregion

        #region license returns

        /// <summary>
        /// Returns a license from the local container to the server container
        /// </summary>
        /// <param name="clientLicense">The local license to return</param>
        public void ReturnLicense(CmLicense clientLicense)
        {
            // step 1: create license entry request
            var hcmseClientLicense = GetHandleLicense(clientLicense);
            // The server license is looked up while the client license handle is still open,
            // because its box entry carries the transfer mask, serial and transfer id that
            // identify the source server license.
            var serverLicense = GetServerLicenseForClientLicense(hcmseClientLicense);
            // The return request is created from the same client handle with the PURGE flag; it is
            // the input the server transfer consumes in DoReturn.
            var request = CreateReturnRequest(hcmseClientLicense);
            // CreateReturnRequest and the not-found path of GetServerLicenseForClientLicense
            // release this handle themselves before throwing.
            _cmApi.CmRelease(hcmseClientLicense);

            // step 2: do the return using the server license
            var hcmseServerLicense = GetHandleLicense(serverLicense);
            // The server answers with an update blob, which is the only data carried to the client
            // side.
            var update = DoReturn(hcmseServerLicense, request);
            _cmApi.CmRelease(hcmseServerLicense);

            // step 3: import the data into the client container
            var hcmseClient = GetHandleContainer(clientLicense.CmContainer);
            // The import runs on a handle for the whole client container rather than on the
            // released license handle.
            ImportUpdate(hcmseClient, update);
            _cmApi.CmRelease(hcmseClient);

            // step 4: create and send transfer receipt to confirm the transfer
            var hcmseClientFirmItem = GetHandleFirmItem(clientLicense.CmContainer);
            // The receipt is created only after the import succeeded, since ImportUpdate throws on
            // failure and stops the sequence before this point.
            var receipt = CreateReceipt(hcmseClientFirmItem);
            _cmApi.CmRelease(hcmseClientFirmItem);
            // The server license handle was released after DoReturn, so a fresh one is opened for
            // the confirmation.
            hcmseServerLicense = GetHandleLicense(serverLicense);
            DoConfirmTransfer(hcmseServerLicense, receipt);
            _cmApi.CmRelease(hcmseServerLicense);

            // step 6: deactivate returned licenses
            DoDeleteExpiredAndReturnedLicenses(clientLicense.CmContainer);
        }

        /// <summary>
        /// Re-reads the container's entries for firm code 6000437u and removes those whose transfer
        /// status is StatusExpired or StatusTransferBoundBack. Each one is addressed by a temporary
        /// BorrowClient CmLicense built from the container, product code and product item
        /// reference, then cleaned with CmLtCleanupRemove. The first failure throws with the
        /// CodeMeter error code, leaving the remaining entries untouched.
        /// </summary>
        private void DoDeleteExpiredAndReturnedLicenses(CmContainer cmContainer)
        {
            var hcmseFirmItem = GetHandleFirmItem(cmContainer);
            // The box info read through the firm item handle serves as the box filter for
            // CmGetBoxContents2 below.
            var cmBoxInfo = _cmApi.CmGetInfo(hcmseFirmItem, CmGetInfoOption.CM_GEI_BOXINFO) as CmBoxInfo;
            _cmApi.CmGetInfo(hcmseFirmItem, CmGetInfoOption.CM_GEI_SYSTEM);
            var cmProdItems = new CmBoxEntry2[0];
            cmProdItems = _cmApi.CmGetBoxContents2(hcmseFirmItem, CmGetBoxContentsOption.CM_GBCO_INFO_ITEMS | CmGetBoxContentsOption.CM_GBCO_INFO_LICENSE, 6000437u, cmBoxInfo);

            // The listing is complete before the handle is released, so the loop works only on the
            // array and opens its own license handles.
            _cmApi.CmRelease(hcmseFirmItem);

            for (int i = cmProdItems.Count() - 1; i >= 0; i--)
            {
                var cmProdItem = cmProdItems[i];
                if (cmProdItem.TransferStatus == CmBoxEntry2.Status.StatusExpired || cmProdItem.TransferStatus == CmBoxEntry2.Status.StatusTransferBoundBack)
                {
                    var cmLicense = new CmLicense(cmContainer, 6000437u, cmProdItem.ProductCode, cmProdItem.ProductItemRef, 0, CmLicenseBorrowType.BorrowClient, 0, "", 0);
                    var hcmseLicense = GetHandleLicense(cmLicense);
                    if (!_cmApi.CmLtCleanup(hcmseLicense, CmLtCleanupOption.CmLtCleanupRemove))
                    {
                        var lastErrorCode = _cmApi.CmGetLastErrorCode2();
                        _cmApi.CmRelease(hcmseLicense);
                        throw new Exception(lastErrorCode.ToString());
                    }
                    _cmApi.CmRelease(hcmseLicense);
                }
            }
        }

        /// <summary>
        /// Sends the client's receipt to the server license; on failure the handle is released here
        /// and the CodeMeter error code becomes the exception message, so the caller's own release
        /// is never reached.
        /// </summary>
        private void DoConfirmTransfer(HCMSysEntry hcmseServerLicense, byte[] receipt)
        {
            CmLtFlags flags = CmLtFlags.CM_LT_FLAG_DEPORT_EXTTIME2;
            if (!_cmApi.CmLtConfirmTransfer(hcmseServerLicense, flags, receipt))
            {
                var lastErrorCode = _cmApi.CmGetLastErrorCode2();
                _cmApi.CmRelease(hcmseServerLicense);
                throw new Exception(lastErrorCode.ToString());
            }
        }

        /// <summary>
        /// Builds the transfer receipt from a client firm item handle for firm code 6000437, with
        /// the same failure handling as DoConfirmTransfer.
        /// </summary>
        private byte[] CreateReceipt(HCMSysEntry hcmseClient)
        {
            CmLtRequest data = new CmLtRequest();
            data.FirmCode = 6000437;

            byte[] receipt;
            CmLtFlags flags = CmLtFlags.CM_LT_FLAG_DEPORT_EXTTIME2;
            if (!_cmApi.CmLtCreateReceipt(hcmseClient, flags, data, out receipt))
            {
                var lastErrorCode = _cmApi.CmGetLastErrorCode2();
                _cmApi.CmRelease(hcmseClient);
                throw new Exception(lastErrorCode.ToString());
            }
            return receipt;
        }

        /// <summary>
        /// Opens the firm item of firm code 6000437u with product code 0 in the given container. A
        /// container without a server gives CM_ACCESS_WAIT and no server name, "localhost" gives
        /// local access, and any other name gives network access to that server.
        /// </summary>
        private HCMSysEntry GetHandleFirmItem(CmContainer cmContainer)
        {

            var tmpAccess = CodeMeterHelper.CreateSecureCmAccess2();
            tmpAccess.BoxMask = cmContainer.Mask;
            tmpAccess.SerialNumber = cmContainer.Serial;
            tmpAccess.FirmCode = 6000437u;
            tmpAccess.ProductCode = 0;
            tmpAccess.Ctrl = tmpAccess.Ctrl | CmAccess.Option.CM_ACCESS_READONLY;
            tmpAccess.Ctrl = tmpAccess.Ctrl | CmAccess.Option.CM_ACCESS_INTERATTR;

            var mode = CmAccessOption.CM_ACCESS_LOCAL;
            if (cmContainer.Server == null)
            {
                mode = CmAccessOption.CM_ACCESS_WAIT;
            }
            else if (cmContainer.Server.IpAddress != "localhost")
            {
                mode = CmAccessOption.CM_ACCESS_NET;
                tmpAccess.Servername = cmContainer.Server.IpAddress;
            }

            var hcmseContainer = _cmApi.CmAccess2(mode, tmpAccess);
            // Failure throws with a message built from the container text and the firm code.
            if (hcmseContainer == null)
            {
                throw new Exception(string.Format(Strings.FirmCodeInContainerNotFound, cmContainer.ToString(), tmpAccess.FirmCode));
            }
            return hcmseContainer;
        }


        private void ImportUpdate(HCMSysEntry hcmseClient, byte[] update)
        {
            var flag = CmLtFlags.CM_LT_FLAG_DEPORT_EXTTIME2;
            if (!_cmApi.CmLtImportUpdate(hcmseClient, flag, update))
            {
                var lastErrorCode = _cmApi.CmGetLastErrorCode2();
                _cmApi.CmRelease(hcmseClient);
                throw new Exception(lastErrorCode.ToString());
            }
        }

        /// <summary>
        /// Opens the container itself; unlike GetHandleFirmItem, the firm code is set only for
        /// remote servers, so a local or server-less container is opened without one.
        /// </summary>
        private HCMSysEntry GetHandleContainer(CmContainer cmContainer)
        {
            var tmpAccess = CodeMeterHelper.CreateSecureCmAccess2();
            tmpAccess.BoxMask = cmContainer.Mask;
            tmpAccess.SerialNumber = cmContainer.Serial;
            tmpAccess.Ctrl = tmpAccess.Ctrl | CmAccess.Option.CM_ACCESS_READONLY;
            tmpAccess.Ctrl = tmpAccess.Ctrl | CmAccess.Option.CM_ACCESS_INTERATTR;

            var mode = CmAccessOption.CM_ACCESS_LOCAL;
            if (cmContainer.Server == null)
            {
                mode = CmAccessOption.CM_ACCESS_WAIT;
            }
            else if (cmContainer.Server.IpAddress != "localhost")
            {
                mode = CmAccessOption.CM_ACCESS_NET;
                tmpAccess.Servername = cmContainer.Server.IpAddress;
                tmpAccess.FirmCode = 6000437u;
            }

            var hcmslContainer = _cmApi.CmAccess2(mode, tmpAccess);
            if (hcmslContainer == null)
            {
                throw new Exception(string.Format(Strings.ContainerNotFound, cmContainer.ToString()));
            }
            return hcmslContainer;
        }

        /// <summary>
        /// Runs the return transfer on the server license with PURGE and the AbregeLic transfer
        /// option and returns the update for the client container; the handle is released here on
        /// failure.
        /// </summary>
        private byte[] DoReturn(HCMSysEntry hcmseServerLicense, byte[] request)
        {
            var pcmLtTransfer = new CmLtTransfer();
            pcmLtTransfer.Ctrl = CmLtTransfer.Option.CmLtTransferAbregeLic;
            byte[] response;
            CmLtFlags flag = CmLtFlags.CM_LT_FLAG_PURGE | CmLtFlags.CM_LT_FLAG_DEPORT_EXTTIME2;
            if (!_cmApi.CmLtDoTransfer(hcmseServerLicense, flag, pcmLtTransfer, request, out response))
            {
                var lastErrorCode = _cmApi.CmGetLastErrorCode2();
                _cmApi.CmRelease(hcmseServerLicense);
                throw new Exception(lastErrorCode.ToString());
            }
            return response;
        }

        /// <summary>
        /// Creates the return request context from the client license handle with PURGE set, as in
        /// DoReturn; CreatePushRequest is the borrow counterpart without PURGE.
        /// </summary>
        private byte[] CreateReturnRequest(HCMSysEntry hcmseClientLicense)
        {
            var fulfillmentData = new CmLtRequest();
            fulfillmentData.FirmCode = 6000437;

            byte[] request;

            CmLtFlags flag = CmLtFlags.CM_LT_FLAG_PURGE | CmLtFlags.CM_LT_FLAG_DEPORT_EXTTIME2;
            if (!_cmApi.CmLtCreateContext(hcmseClientLicense, flag, fulfillmentData, null, out request))
            {
                var lastErrorCode = _cmApi.CmGetLastErrorCode2();
                _cmApi.CmRelease(hcmseClientLicense);
                throw new Exception(lastErrorCode.ToString());
            }
            return request;
        }

        /// <summary>
        /// Finds the server license a borrowed client license came from. The client's box entry
        /// gives the source mask and serial, which become a filter container for ListAllLicenses
        /// over local and remote servers without usage info. A candidate must be a BorrowServer
        /// license with the same firm code, product code, mask and serial, and its transfer history
        /// must contain the client's TransferId; the first such candidate is returned.
        /// </summary>
        private CmLicense GetServerLicenseForClientLicense(HCMSysEntry hcmseClientLicense)
        {
            var cmBoxEntry2 = _cmApi.CmGetInfo(hcmseClientLicense, CmGetInfoOption.CM_GEI_BOX_ENTRY) as CmBoxEntry2;

            // The filter container has no name, server or version; ListLicensesSingleServer
            // compares only its mask and serial.
            var dummyContainer = new CmContainer(String.Empty, cmBoxEntry2.TransferBoxMask, cmBoxEntry2.TransferSerialNumber, null, null);

            var cmLicenses = ListAllLicenses(true, false, dummyContainer);
            foreach (var license in cmLicenses)
            {
                if (license.LicenseBorrowType == CmLicenseBorrowType.BorrowServer &&
                    cmBoxEntry2.FirmCode == license.FirmCode &&
                    cmBoxEntry2.ProductCode == license.ProductCode &&
                    cmBoxEntry2.TransferBoxMask == license.Mask &&
                    cmBoxEntry2.TransferSerialNumber == license.Serial)
                {

                    var tmpAccess = CodeMeterHelper.CreateSecureCmAccess2();
                    tmpAccess.Servername = license.CmContainer.Server.IpAddress;
                    tmpAccess.BoxMask = license.Mask;
                    tmpAccess.SerialNumber = license.Serial;
                    tmpAccess.FirmCode = license.FirmCode;
                    tmpAccess.ProductCode = license.ProductCode;
                    tmpAccess.ProductItemReference = license.ProductItemReference;
                    tmpAccess.Ctrl = tmpAccess.Ctrl | CmAccess.Option.CM_ACCESS_READONLY;
                    tmpAccess.Ctrl = tmpAccess.Ctrl | CmAccess.Option.CM_ACCESS_INTERATTR;

                    // Opened with CM_ACCESS_WAIT and the candidate's server name; the handle is
                    // used only to read the transfer history.
                    var hcmseServerLicense = _cmApi.CmAccess2(CmAccessOption.CM_ACCESS_WAIT, tmpAccess);

                    var cmLtHistory = _cmApi.CmGetInfo(hcmseServerLicense, CmGetInfoOption.CM_GEI_LTHISTORY) as CmLtHistory[];
                    _cmApi.CmRelease(hcmseServerLicense);

                    // One matching TransferId in the history is enough to accept the candidate.
                    foreach (var history in cmLtHistory)
                    {
                        if (CompareTransferId(history.TransferId, cmBoxEntry2.TransferId))
                        {
                            return license;
                        }
                    }
                }
            }

            // When no candidate matches, the client handle is released here, so the caller must
            // not release it again.
            _cmApi.CmRelease(hcmseClientLicense);
            throw new Exception("Server License not found.");

        }

        /// <summary>
        /// Byte-wise equality: arrays of different length are unequal, e.g. {1,2} against {1,2,3}
        /// gives false, and two empty arrays compare equal.
        /// </summary>
        private bool CompareTransferId(byte[] transferId1, byte[] transferId2)
        {
            if (transferId1.Length != transferId2.Length)
            {
                return false;
            }
            for (int i = 0; i < transferId1.Length; i++)
            {
                if (transferId1[i] != transferId2[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Opens the given license by firm code, product code, product item reference and its
        /// container's mask and serial. Access is local only for the server name "localhost" and
        /// otherwise goes over the network to that name. A null handle throws with firm and product
        /// code in the message.
        /// </summary>
        private HCMSysEntry GetHandleLicense(CmLicense license)
        {
            var tmpAccess = CodeMeterHelper.CreateSecureCmAccess2();
            tmpAccess.FirmCode = license.FirmCode;
            tmpAccess.ProductCode = license.ProductCode;
            tmpAccess.ProductItemReference = license.ProductItemReference;
            tmpAccess.BoxMask = license.CmContainer.Mask;
            tmpAccess.SerialNumber = license.CmContainer.Serial;
            tmpAccess.Ctrl = tmpAccess.Ctrl | CmAccess.Option.CM_ACCESS_READONLY;
            tmpAccess.Ctrl = tmpAccess.Ctrl | CmAccess.Option.CM_ACCESS_INTERATTR;

            var mode = CmAccessOption.CM_ACCESS_LOCAL;
            if (license.CmContainer.Server.IpAddress != "localhost")
            {
                mode = CmAccessOption.CM_ACCESS_NET;
                tmpAccess.Servername = license.CmContainer.Server.IpAddress;
            }
            var hcmseLicense = _cmApi.CmAccess2(mode, tmpAccess);
            if (hcmseLicense == null)
            {
                throw new Exception(string.Format("License {0}:{1} not found.", license.FirmCode, license.ProductCode));
            }
            return hcmseLicense;
        }




        #endregion

        #region license borrowing

        /// <summary>
        /// Borrows a license from the server to a local container
        /// </summary>
        /// <param name="borrowClientContainer">The local container that the license should be borrowed to</param>
        /// <param name="serverLicense">The local license to return</param>
        /// <param name="borrowSeconds">The number of seconds how long the license should be borrowed</param>
        public void BorrowLicense(CmContainer borrowClientContainer, CmLicense serverLicense, uint borrowSeconds)
        {
            // step 1: create container entry request
            var hcmseClientContainer = GetHandleContainer(borrowClientContainer);
            // The push request comes from the client container handle, which is closed before the
            // server is contacted.
            var request = CreatePushRequest(hcmseClientContainer);
            _cmApi.CmRelease(hcmseClientContainer);
            // The expiry is absolute: current UTC time plus borrowSeconds, e.g. 86400 seconds
            // requested now yields an expiry exactly one day later.
            var date = DateTime.Now.ToUniversalTime();
            var borrowTime = new CmTimeExtended(date.AddSeconds(borrowSeconds));

            // step 2: do the borrow using the server license
            var hcmseServerLicense = GetHandleLicense(serverLicense);
            // DoBorrow omits the PURGE flag of the return path and carries the expiry in the
            // transfer structure.
            var update = DoBorrow(hcmseServerLicense, request, borrowTime);
            _cmApi.CmRelease(hcmseServerLicense);

            // step 3: import the data into the client container
            hcmseClientContainer = GetHandleContainer(borrowClientContainer);
            // The container is reopened because its earlier handle was released after creating the
            // request.
            ImportUpdate(hcmseClientContainer, update);
            _cmApi.CmRelease(hcmseClientContainer);

            // step 4: create and send transfer receipt to confirm the transfer
            var clientContainer = GetHandleFirmItem(borrowClientContainer);
            // The receipt is created only after ImportUpdate succeeded, and the server license is
            // reopened to confirm it.
            var receipt = CreateReceipt(clientContainer);
            _cmApi.CmRelease(clientContainer);
            hcmseServerLicense = GetHandleLicense(serverLicense);
            DoConfirmTransfer(hcmseServerLicense, receipt);
            _cmApi.CmRelease(hcmseServerLicense);


            // step 6: remove outdated borrows
            DoDeleteExpiredAndReturnedLicenses(borrowClientContainer);
        }

        #endregion

        /// <summary>
        /// Gathers containers from each reachable server. With borrowClientIds null each server is
        /// scanned once with a null id; otherwise it is scanned once per id and the results are
        /// concatenated, so a container accepted under two ids appears twice.
        /// </summary>
        public IList<CmContainer> ListAllCmContainers(IEnumerable<string> borrowClientIds, bool includeRemoteServers, ILicenseContainer container)
        {
            var cmServers = ListAllServers(includeRemoteServers);
            IList<CmContainer> containers = new List<CmContainer>();
            foreach (var cmServer in cmServers)
            {
                if (borrowClientIds == null)
                {
                    containers.AddRange(ListCmContainersSingleServer(null, cmServer, container));
                }
                else
                {
                    foreach (var clientId in borrowClientIds)
                    {
                        containers.AddRange(ListCmContainersSingleServer(clientId, cmServer, container));
                    }
                }
            }
            return containers;
        }

        /// <summary>
        /// Returns the containers of this server whose mask and serial match container.SerialNumber
        /// and that cmContainerId accepts; results are keyed by CmContainer.ToString and come back
        /// in key order.
        /// </summary>
        public IList<CmContainer> ListCmContainersSingleServer(string cmContainerId, CmServer server, ILicenseContainer container)
        {
            var containerList = new SortedList<string, CmContainer>();
            HCMSysEntry hcmseSystem = null;
            try
            {
                // An unreachable server, or one refusing subsystem access, yields an empty list
                // instead of an exception.
                hcmseSystem = GetHandleSubsystem(server);
            }
            catch (Exception)
            {
                // No remote server license? Happens on browsing remote CodeMeters via Network
            }

            if (hcmseSystem != null)
            {
                var boxInfos = _cmApi.CmGetBoxes(hcmseSystem, CmGetBoxesOption.CM_GET_NET_LOCALITY);
                // The box list is kept after the handle is released; later checks open their own
                // firm item handles.
                _cmApi.CmRelease(hcmseSystem);

                ushort mask;
                uint serial;
                // container.SerialNumber must read "mask-serial" in decimal, e.g. "3-1234567"
                // gives mask 3 and serial 1234567; anything else, such as "3-12-4" or a mask above
                // 65535, yields no containers.
                var idTokens = container.SerialNumber.Split(new char[] { '-' });
                if (idTokens.Length == 2 && ushort.TryParse(idTokens[0], out mask) && uint.TryParse(idTokens[1], out serial))
                {
                    foreach (CmBoxInfo boxInfo in boxInfos)
                    {
                        if (boxInfo.BoxMask == mask && boxInfo.SerialNumber == serial)
                        {
                            var version = new System.Version(boxInfo.MajorVersion, boxInfo.MinorVersion);
                            // The display name comes from the ILicenseContainer, not from the box.
                            var cmContainer = new CmContainer(container.DisplayName, boxInfo.BoxMask, boxInfo.SerialNumber, server, version);


                            // With no id, a container is accepted if its firm item for 6000437u
                            // opens; if not, it is still accepted when its mask lies between 3 and
                            // 126 and its major version is at least 2.
                            if (cmContainerId == null)
                            {
                                try
                                {
                                    var firmboxHandle = GetHandleFirmItem(cmContainer);
                                    _cmApi.CmRelease(firmboxHandle);
                                    containerList.Add(cmContainer.ToString(), cmContainer);
                                }
                                catch (Exception)
                                {
                                    if (boxInfo.BoxMask < 127 && boxInfo.BoxMask >= 3 && boxInfo.MajorVersion >= 2)
                                    {
                                        containerList.Add(cmContainer.ToString(), cmContainer);
                                    }
                                }
                            }

                            else if (cmContainerId == "0000")
                            {
                                // For id "0000" only the mask is checked: any mask below 127 is
                                // accepted, whatever the version.
                                if (boxInfo.BoxMask < 127)
                                {
                                    containerList.Add(cmContainer.ToString(), cmContainer);
                                }
                            }
                            else if (cmContainerId == "1000")
                            {
                                // For id "1000" the mask must lie in 3..126 and the major version
                                // must be at least 3, e.g. mask 3 with version 2.x is rejected.
                                if (boxInfo.BoxMask < 127)
                                {
                                    if (boxInfo.BoxMask >= 3 && boxInfo.MajorVersion >= 3)
                                    {
                                        containerList.Add(cmContainer.ToString(), cmContainer);
                                    }
                                }
                            }
                            else
                            {
                                try
                                {

                                    // Any other id is compared with the container's activation
                                    // info for firm code 6000437u; errors while opening or reading
                                    // it reject the container silently.
                                    var firmItemHandle = GetHandleFirmItem(cmContainer);
                                    var activation = _cmApi.CmGetInfo(firmItemHandle, CmGetInfoOption.CM_GEI_CMACTLICENSEINFO) as CmActLicenseInfo2;
                                    _cmApi.CmRelease(firmItemHandle);
                                    if (activation != null)
                                    {
                                        var activationCodeString = activation.CmActId;
                                        // A non-zero TelephoneId is appended with a hyphen, e.g.
                                        // TelephoneId 42 makes the expected id the CmActId
                                        // followed by "-42"; with TelephoneId 0 the CmActId alone
                                        // must match.
                                        if (activation.TelephoneId != 0)
                                        {
                                            activationCodeString = $"{activation.CmActId}-{activation.TelephoneId}";
                                        }
                                        if (activationCodeString == cmContainerId && activation.FirmCode == 6000437u)
                                        {
                                            containerList.Add(cmContainer.ToString(), cmContainer);
                                        }
                                    }
                                }
                                catch (Exception)
                                {


                                }

                            }

                        }
                    }

                }

            }


            return containerList.Values;
        }

        /// <summary>
        /// Runs the borrow transfer on the server license with the requested expiry and the
        /// AbregeLic option, returning the update for the client; on failure it releases the handle
        /// and throws the error code.
        /// </summary>
        private byte[] DoBorrow(HCMSysEntry hcmseServerLicense, byte[] request, CmTime BorrowExpTime)
        {
            var pcmLtTransfer = new CmLtTransfer();
            pcmLtTransfer.BorrowExpirationTime = BorrowExpTime;
            pcmLtTransfer.Ctrl = CmLtTransfer.Option.CmLtTransferAbregeLic;
            byte[] response;
            CmLtFlags flag = CmLtFlags.CM_LT_FLAG_DEPORT_EXTTIME2;

            if (!_cmApi.CmLtDoTransfer(hcmseServerLicense, flag, pcmLtTransfer, request, out response))
            {
                var lastErrorCode = _cmApi.CmGetLastErrorCode2();
                _cmApi.CmRelease(hcmseServerLicense);
                throw new Exception(lastErrorCode.ToString());
            }
            return response;
        }

        /// <summary>
        /// Creates the transfer context on the client container that DoBorrow hands to the server,
        /// with the same failure handling as the other wrappers.
        /// </summary>
        private byte[] CreatePushRequest(HCMSysEntry hcmseClient)
        {
            CmLtRequest data = new CmLtRequest();
            data.FirmCode = 6000437;

            byte[] request;
            CmLtFlags flags = CmLtFlags.CM_LT_FLAG_DEPORT_EXTTIME2;
            if (!_cmApi.CmLtCreateContext(hcmseClient, flags, data, null, out request))
            {
                var lastErrorCode = _cmApi.CmGetLastErrorCode2();
                _cmApi.CmRelease(hcmseClient);
                throw new Exception(lastErrorCode.ToString());
            }
            return request;
        }
    }
}
