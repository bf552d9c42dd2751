/*
 * Talks to a runtime device through online-device services to list license dongles, list the
 * licenses in one dongle, fetch a license context file from the device and send an updated one
 * back for activation. The constructor opens a shared connection under the _owner token, which
 * lasts until Dispose. Each of the four operations also calls Connect with its own token and
 * releases it with Disconnect in a finally block. Requests are built as group 29 services with
 * numbered data tags. A reply is read only when its header reports command group 157 and the same
 * command number, and reply tag 0xFF7F becomes NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PELTELOR.ElreVia.CodeMeter;
using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Online;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    using IAddress = PELTELOR.ElreVia.Core.DeviceIdentification.IAddress;

    /// <summary>
    /// Service class, reads the license dongles and licenses of a device and transfers license context files.
    /// This class is used by the license activation facility.
    /// </summary>
    public class RTSCommunicationManager : IDisposable
    {
        /// <summary>
        /// Connects only if the device is not already connected. If the shared connect fails with
        /// error code CHS_PROTOCOL and the device implements IOnlineDeviceSecurity, it retries once
        /// with encrypted communication enabled. Any other failure, or an exception from the retry
        /// itself, propagates to the caller.
        /// </summary>
        public RTSCommunicationManager(IOnlineDevice5 onlineDevice)
        {
            if (onlineDevice == null) {
                throw new System.ArgumentNullException("onlineDevice");
            }

            _onlineDevice = onlineDevice;

            if (!_onlineDevice.IsConnected) {
                try {
                    _onlineDevice.SharedConnect(_owner);
                } catch (OnlineManager2Exception ex) {
                    if (ex.ErrorCode == CHS_PROTOCOL) {
                        IOnlineDeviceSecurity security = _onlineDevice as IOnlineDeviceSecurity;

                        if (security != null) {
                            security.TryEncryptedCommunication = true;
                            _onlineDevice.SharedConnect(_owner);

                            return;
                        }
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Downloads the local file stFilename to the device under the fixed name in
        /// stDownloadFileName, then asks the device to activate it for the container handle. Throws
        /// FileNotFoundException when the file is missing, ActivationFailedException when no
        /// connection is made or the device reports a nonzero code, and NotSupportedException on
        /// reply tag 0xFF7F.
        /// </summary>
        internal void ActivateUpdatedContextFile(string stFilename, long nContainerHanlde, out bool bDeviceAvailable)
        {
            DownloadProgress downloadProgress = new DownloadProgress();
            bool bConnectedToDevice = true;
            // The activation request below names this same device-side file, so the two must
            // match.
            string stDownloadFileName = "CMLicenseNew.WibuCmRaU";
            bool bUpdatedContextDownloaded = false;
            object connect = null;

            try {
                // Short-circuit evaluation: when the file is missing, Connect is never attempted
                // and connect stays null.
                if (AuthFile.Exists(stFilename) && Connect(out bConnectedToDevice, out connect)) {
                    using (Stream updatedContextFile = new AuthFileStream(stFilename, FileMode.Open)) {
                        // If the download object is not an IFileDownload2, nothing is downloaded
                        // and no activation request is sent. The method then returns normally.
                        IFileDownload2 fileDL = _onlineDevice.CreateFileDownload(updatedContextFile, stDownloadFileName) as IFileDownload2;

                        if (fileDL != null) {
                            AsyncCallback callback = new AsyncCallback(DownloadCallback);
                            // DownloadCallback does nothing; completion is detected by polling the
                            // wait handle below.
                            IAsyncResult result = fileDL.BeginDownload(true, callback, null);
                            IProgressCallback cb = APEnvironment.Engine.StartLengthyOperation();

                            cb.Abortable = true;

                            try {
                                long nDownloadedBytesCurrentPercent = 0L;
                                long nCompleteBytes = -1L;
                                long nUploadedBytesPreviousbPercent = 0L;

                                // Polls every 10 ms until the download signals completion. Each
                                // pass forwards progress to the lengthy-operation callback and
                                // calls DoEvents so the UI keeps processing messages, including
                                // the user's abort.
                                while (!result.AsyncWaitHandle.WaitOne(10, false)) {
                                    fileDL.GetProgress(result, out downloadProgress, out nDownloadedBytesCurrentPercent, out nCompleteBytes);

                                    switch (downloadProgress) {
                                        case DownloadProgress.Initialize: {
                                            cb.TaskProgress(Strings.ProgressInitialize, 0);
                                            break;
                                        }
                                        case DownloadProgress.Download: {
                                            // TaskProgress receives the increase since the
                                            // previous poll, not the running total. For example,
                                            // readings of 10, 35 and 35 report 10, 25 and 0.
                                            cb.TaskProgress(Strings.ProgressDownload, (int)(nDownloadedBytesCurrentPercent - nUploadedBytesPreviousbPercent));
                                            nUploadedBytesPreviousbPercent = nDownloadedBytesCurrentPercent;
                                            break;
                                        }
                                        case DownloadProgress.Finish: {
                                            cb.TaskProgress(Strings.ProgressFinish, 0);
                                            break;
                                        }
                                    }

                                    // Aborting only requests cancellation; the loop still waits
                                    // for the wait handle before EndDownload is called.
                                    if (cb.Aborting) {
                                        fileDL.CancelDownload(result);
                                    }

                                    System.Windows.Forms.Application.DoEvents();
                                }

                                // An exception from EndDownload skips the flag below, runs both
                                // finally blocks and releases the connection before it propagates.
                                fileDL.EndDownload(result);
                                bUpdatedContextDownloaded = true;
                            } finally {
                                cb.Finish();
                                updatedContextFile.Close();
                            }
                        } else {
                            updatedContextFile.Close();
                        }

                        if (bUpdatedContextDownloaded) {
                            // The activation request carries tag 1 with the device file name and
                            // tag 2 with the container handle, each aligned with zero fill bytes.
                            ITaggedServiceWriter servicereq = _onlineDevice.CreateService(29L, cs_ActivateUpdatedContextFileActivateUpdatedContext);

                            IDataNodeWriter dnStorageUpdatedContextFile = servicereq.AddDataTag(1, ContentAlignment.Align42);

                            dnStorageUpdatedContextFile.Write(stDownloadFileName, Encoding.ASCII);
                            dnStorageUpdatedContextFile.AlignWithFillByte(0);

                            IDataNodeWriter dnStorageUpdatedContextFileContainerHandle = servicereq.AddDataTag(2, ContentAlignment.Align42);

                            dnStorageUpdatedContextFileContainerHandle.Write(nContainerHanlde);
                            dnStorageUpdatedContextFileContainerHandle.AlignWithFillByte(0);

                            IServiceReader servicerep = _onlineDevice.ExecuteService(servicereq);

                            // A reply with a different group or command is not inspected, and the
                            // method returns as if activation succeeded.
                            if (servicerep.Header.CommandGroup == 157 && servicerep.Header.Command == cs_ActivateUpdatedContextFileActivateUpdatedContext) {
                                // uint.MaxValue marks a code the device did not send, so only a
                                // nonzero code that was actually received counts as an error.
                                uint nWibuErr = uint.MaxValue;
                                uint nSubCmReturnCode = uint.MaxValue;
                                string stError = string.Empty;

                                foreach (IServiceTagReader tagReader in servicerep) {
                                    if (tagReader.TagId == 1)
                                        nWibuErr = tagReader.ReadUInt();
                                    else if (tagReader.TagId == 2)
                                        nSubCmReturnCode = tagReader.ReadUInt();
                                    else if (tagReader.TagId == 3)
                                        stError = tagReader.ReadString(Encoding.ASCII);
                                    else if (tagReader.TagId == 0xFF7F) {
                                        bDeviceAvailable = false;
                                        throw new System.NotSupportedException(Strings.Lic_NotSupported);
                                    }

                                    // This check runs after every tag, so the failure is raised as
                                    // soon as a nonzero code arrives. stError is included only if
                                    // tag 3 arrived before that point.
                                    if ((nWibuErr != uint.MaxValue && nWibuErr != 0) || (nSubCmReturnCode != uint.MaxValue && nSubCmReturnCode != 0)) {
                                        bDeviceAvailable = false;
                                        throw new ActivationFailedException(nWibuErr, nSubCmReturnCode, stError);
                                    }
                                }
                            }
                        }
                    }
                } else {
                    // Reached when the file is missing or Connect returned false. In the second
                    // case Connect may already have shown its own error message.
                    if (!AuthFile.Exists(stFilename)) {
                        throw new System.IO.FileNotFoundException(stFilename);
                    }

                    throw new ActivationFailedException("No connection to the device.");
                }
            } finally {
                // Releases only the per-operation token. When Connect was skipped, connect is null
                // and nothing is released; the constructor's connection stays open until Dispose.
                Disconnect(connect);
            }

            bDeviceAvailable = bConnectedToDevice;
        }

        private static void DownloadCallback(IAsyncResult asyncResult)
        {
        }

        /// <summary>
        /// Asks the device to prepare a context file for the container, sending the reference firm
        /// codes. It then uploads the file the device names into a local temporary file and returns
        /// that file's path. The result is empty when Connect fails, when the reply names no file,
        /// or when the upload throws. rtsFirmCodes receives the firm codes listed by the device; it
        /// is null when no connection was made or the listed count does not match the announced
        /// count.
        /// </summary>
        internal string CreateContextFile(long nContainerHandle, IEnumerable<uint> firmCodes, out bool bDeviceAvailable, out IEnumerable<uint> rtsFirmCodes)
        {
            rtsFirmCodes = null;
            string stTargetFilename = string.Empty;
            string stTempFileName = string.Empty;
            bool bConnectedToDevice = true;
            object connect = null;

            // A null list is sent as a count of zero with no tag-3 entries.
            if (firmCodes == null) {
                firmCodes = new HashSet<uint>();
            }

            try {
                if (Connect(out bConnectedToDevice, out connect)) {
                    ITaggedServiceWriter servicereq = _onlineDevice.CreateService(29L, cs_ActivateUpdatedContextFilePrepareContextFileRequest);

                    IDataNodeWriter dnStorageContainerHandle = servicereq.AddDataTag(1, ContentAlignment.Align42);

                    dnStorageContainerHandle.Write(nContainerHandle);
                    dnStorageContainerHandle.AlignWithFillByte(0);

                    IDataNodeWriter dnNumberOfReferenceFirmCodes = servicereq.AddDataTag(2, ContentAlignment.Align42);
                    // Tag 2 carries the count and is followed by one tag 3 per firm code, in
                    // enumeration order. firmCodes is enumerated twice, once by Count() and once
                    // by the loop.
                    dnNumberOfReferenceFirmCodes.Write(firmCodes.Count());
                    dnNumberOfReferenceFirmCodes.AlignWithFillByte(0);

                    foreach (uint nFirmCode in firmCodes) {
                        IDataNodeWriter dnReferenceFirmCode = servicereq.AddDataTag(3, ContentAlignment.Align42);
                        dnReferenceFirmCode.Write(nFirmCode);
                        dnReferenceFirmCode.AlignWithFillByte(0);
                    }

                    IServiceReader servicerep = _onlineDevice.ExecuteService(servicereq);

                    // If the reply header does not match, the target name stays empty, so no
                    // upload happens and the result stays empty.
                    rtsFirmCodes = CreateContextFile_ReadFileName(servicerep, ref stTargetFilename, ref bConnectedToDevice);

                    // The current cursor is used only as the async state passed to BeginUpload.
                    Cursor old = Cursor.Current;

                    stTempFileName = CreateContextFile_Upload(stTargetFilename, stTempFileName, old);
                }
            } finally {
                Disconnect(connect);
            }

            bDeviceAvailable = bConnectedToDevice;

            return stTempFileName;
        }

        /// <summary>
        /// Reads tag 1 as the file name, tag 2 as the announced firm-code count and each tag 3 as
        /// one firm code. The list is returned only when its length equals the announced count. For
        /// example, count 2 with codes 10 and 20 returns both codes. Count 3 with the same two
        /// codes, or no count tag at all (uint.MaxValue), returns null. bDevAvailable is changed
        /// only on tag 0xFF7F, just before NotSupportedException is thrown.
        /// </summary>
        private static IEnumerable<uint> CreateContextFile_ReadFileName(IServiceReader serviceReader, ref string stTargetFilename, ref bool bDevAvailable)
        {
            IList<uint> firmCodes = new List<uint>();
            uint nCountOfFirmCodes = uint.MaxValue;

            if ((serviceReader.Header.CommandGroup == 157 && serviceReader.Header.Command == cs_ActivateUpdatedContextFilePrepareContextFileRequest)) {
                foreach (IServiceTagReader tagReader in serviceReader) {
                    if (tagReader.TagId == 1)
                        stTargetFilename = tagReader.ReadString(Encoding.ASCII);
                    else if (tagReader.TagId == 3)
                        firmCodes.Add((uint)tagReader.ReadUInt());
                    else if (tagReader.TagId == 2)
                        nCountOfFirmCodes = (uint)tagReader.ReadUInt();
                    else if (tagReader.TagId == 0xFF7F) {
                        bDevAvailable = false;
                        throw new System.NotSupportedException(Strings.Lic_NotSupported);
                    }
                }
            }

            if (firmCodes.Count != nCountOfFirmCodes) {
                firmCodes = null;
            }

            return firmCodes;
        }

        /// <summary>
        /// Returns the passed-in name unchanged when the device named no file. Otherwise it creates
        /// the local temporary file, starts an asynchronous upload of the device file into it and
        /// hands the polling to CreateContextFile_EndUpload. If no IFileUpload2 is available, the
        /// created file is closed and its path is returned without any upload.
        /// </summary>
        private string CreateContextFile_Upload(string stTargetFilename, string stTempFileName, Cursor old)
        {
            if (stTargetFilename != string.Empty) {
                stTempFileName = LicenseHelper.GetTemporaryAbsoluteFilename(stTargetFilename);

                // This stream is closed either by CreateContextFile_EndUpload or by the else
                // branch below.
                Stream contextfile = new AuthFileStream(stTempFileName, FileMode.Create);
                IFileUpload2 fileUpload = _onlineDevice.CreateFileUpload(contextfile, stTargetFilename) as IFileUpload2;

                if (fileUpload != null) {
                    AsyncCallback callback = new AsyncCallback(UploadCallback);
                    IAsyncResult result = fileUpload.BeginUpload(true, callback, old);
                    IProgressCallback cb = APEnvironment.Engine.StartLengthyOperation();

                    cb.Abortable = true;

                    stTempFileName = CreateContextFile_EndUpload(stTempFileName, contextfile, fileUpload, result, cb);
                } else {
                    contextfile.Close();
                }
            }
            return stTempFileName;
        }

        /// <summary>
        /// Polls the upload every 10 ms in the same way as the download loop, reporting progress
        /// increments and forwarding abort requests. Any exception is logged, shown as
        /// Lic_UploadFailed and turns the result into an empty string. The finally block ends the
        /// progress operation and closes the file stream in every case.
        /// </summary>
        private static string CreateContextFile_EndUpload(string stTempFileName, Stream file, IFileUpload2 upload, IAsyncResult asyncResult, IProgressCallback cb)
        {
            UploadProgress uploadProgress = new UploadProgress();

            try {
                long nUploadedBytesCurrentPercent = 0L;
                long nCompleteBytes = -1L;
                long nUploadedBytesPreviousbPercent = 0L;

                while (!asyncResult.AsyncWaitHandle.WaitOne(10, false)) {
                    upload.GetProgress(asyncResult, out uploadProgress, out nUploadedBytesCurrentPercent, out nCompleteBytes);

                    switch (uploadProgress) {
                        case UploadProgress.Initialize: {
                            cb.TaskProgress(Strings.ProgressInitialize, 0);

                            break;
                        }
                        case UploadProgress.Upload: {
                            // Reports only the increase since the last poll: readings of 40 and
                            // then 70 report 40 and 30.
                            cb.TaskProgress(Strings.ProgressUpload, (int)(nUploadedBytesCurrentPercent - nUploadedBytesPreviousbPercent));
                            nUploadedBytesPreviousbPercent = nUploadedBytesCurrentPercent;

                            break;
                        }
                        case UploadProgress.Finish: {
                            cb.TaskProgress(Strings.ProgressFinish, 0);

                            break;
                        }
                    }

                    if (cb.Aborting) {
                        upload.CancelUpload(asyncResult);
                    }

                    System.Windows.Forms.Application.DoEvents();
                }

                upload.EndUpload(asyncResult);
            } catch (Exception ex) {
                stTempFileName = string.Empty;

                Debug.WriteLine(ex);

                APEnvironment.MessageService.Error(Strings.Lic_UploadFailed, "Lic_UploadFailed");
            } finally {
                cb.Finish();
                file.Close();
            }
            return stTempFileName;
        }

        private void UploadCallback(IAsyncResult asyncResult)
        {
        }

        /// <summary>
        /// Requests the dongle list and builds DongleItems from the child tags of each tag-129
        /// structure. Top-level tag 1 with value zero means the device has no dongle. That case
        /// throws a plain Exception while bDeviceAvailable is set to true, which separates a
        /// reachable device without dongles from an unreachable one. The returned list is read-only
        /// and is empty when Connect fails or the reply header does not match.
        /// </summary>
        internal IList<DongleItem> ReadListOfDongles(out bool bDeviceAvailable)
        {
            LList<DongleItem> dongles = new LList<DongleItem>();
            bool bConnectedToDevice = true;
            object connect = null;

            try {
                if (Connect(out bConnectedToDevice, out connect)) {
                    ITaggedServiceWriter servicereq = _onlineDevice.CreateService(29L, cs_ActivateUpdatedContextFileGetDongleListRequest);

                    IServiceReader servicerep = _onlineDevice.ExecuteService(servicereq);

                    if (servicerep.Header.CommandGroup == 157 && servicerep.Header.Command == cs_ActivateUpdatedContextFileGetDongleListRequest) {
                        foreach (IServiceTagReader tagReader in servicerep) {
                            if (tagReader.TagId == 1) {
                                if (tagReader.ReadShort() == 0) {
                                    bDeviceAvailable = true;
                                    throw new Exception(Strings.Lic_NoDongleFoundOnDevice);
                                }
                            } else if (tagReader.IsDataTag == false && tagReader.TagId == 129) {
                                DongleItem dongle = new DongleItem();
                                int nDongleRead = 0;

                                foreach (IServiceTagReader dongleTagReader in tagReader) {
                                    nDongleRead++;

                                    if (dongleTagReader.TagId == 1) {
                                        long nHandle = dongleTagReader.ReadLong();
                                        dongle.Handle = nHandle;
                                    } else if (dongleTagReader.TagId == 2) {
                                        string stInfo = dongleTagReader.ReadString(Encoding.ASCII);
                                        dongle.InfoText = stInfo;
                                    }

                                    // A dongle is added after every second child tag, whatever
                                    // their ids. Children 1, 2, 1, 2 give two dongles, and an odd
                                    // trailing child is dropped.
                                    if (nDongleRead == 2) {
                                        dongles.Add(dongle);

                                        dongle = new DongleItem();
                                        nDongleRead = 0;
                                    }
                                }
                            }
                            else if (tagReader.TagId == 0xFF7F) {
                                bDeviceAvailable = false;
                                throw new System.NotSupportedException(Strings.Lic_NotSupported);
                            }
                        }
                    }
                }
            } finally {
                Disconnect(connect);
            }

            bDeviceAvailable = bConnectedToDevice;
            return dongles.AsReadOnly();
        }

        /// <summary>
        /// Releases the shared connection held under the given token. A null token, or a device
        /// that is no longer connected, releases nothing.
        /// </summary>
        private void Disconnect(object connect)
        {
            if (_onlineDevice != null) {
                if (_onlineDevice.IsConnected && connect != null) {
                    _onlineDevice.SharedDisconnect(connect);
                }
            }
        }

        /// <summary>
        /// Requests the product licenses of one container and turns each group of eight child tags
        /// inside every tag-129 structure into a LicenseItem. Fields start as uint.MaxValue or
        /// empty strings and are reset after each item, so a field missing from a group keeps that
        /// default. The returned list is read-only and is empty when Connect fails or the header
        /// does not match.
        /// </summary>
        internal IList<LicenseItem> ReadLicenses(long nContainerHandle, out bool bDeviceAvailable)
        {
            LList<LicenseItem> licenses = new LList<LicenseItem>();
            bool bConnectedToDevice = true;
            object connect = null;

            try {
                if (Connect(out bConnectedToDevice, out connect)) {
                    ITaggedServiceWriter servicereq = _onlineDevice.CreateService(29L, cs_ActivateUpdatedContextFileGetProductLicenseListRequest);

                    IDataNodeWriter dnStorageContainerHandle = servicereq.AddDataTag(1, ContentAlignment.Align42);
                    dnStorageContainerHandle.Write(nContainerHandle);
                    dnStorageContainerHandle.AlignWithFillByte(0);

                    IServiceReader servicerep = _onlineDevice.ExecuteService(servicereq);

                    if (servicerep.Header.CommandGroup == 157 && servicerep.Header.Command == cs_ActivateUpdatedContextFileGetProductLicenseListRequest) {
                        foreach (IServiceTagReader tagReader in servicerep) {
                            if (tagReader.TagId == 1) {
                                // Top-level tag 1 is read and discarded.
                                tagReader.ReadShort();
                            } else if (tagReader.IsDataTag == false && tagReader.TagId == 129) {
                                string stName = string.Empty;
                                string stCompany = string.Empty;
                                uint nFirmCode = uint.MaxValue;
                                uint nProductCode = uint.MaxValue;
                                uint nFeatureMap = uint.MaxValue;
                                ushort nState = ushort.MaxValue;
                                string stActivationURL = string.Empty;
                                string stDescription = string.Empty;

                                int nLicenseRead = 0;

                                foreach (IServiceTagReader licenseTagReader in tagReader) {
                                    nLicenseRead++;

                                    if (licenseTagReader.TagId == 1)
                                        stName = licenseTagReader.ReadString(Encoding.ASCII);
                                    else if (licenseTagReader.TagId == 2)
                                        stCompany = licenseTagReader.ReadString(Encoding.ASCII);
                                    else if (licenseTagReader.TagId == 3)
                                        nFirmCode = (uint)licenseTagReader.ReadUInt();
                                    else if (licenseTagReader.TagId == 4)
                                        nProductCode = (uint)licenseTagReader.ReadUInt();
                                    else if (licenseTagReader.TagId == 5)
                                        nFeatureMap = (uint)licenseTagReader.ReadUInt();
                                    else if (licenseTagReader.TagId == 6)
                                        nState = licenseTagReader.ReadUInt().GetHighWord();
                                    else if (licenseTagReader.TagId == 7)
                                        stActivationURL = licenseTagReader.ReadString(Encoding.ASCII);
                                    else if (licenseTagReader.TagId == 8)
                                        stDescription = licenseTagReader.ReadString(Encoding.ASCII);

                                    // An item is emitted after every eighth child tag, whatever
                                    // their ids, and a shorter trailing group is discarded. Only a
                                    // tag-6 value of 1 maps to Activated; every other value,
                                    // including the default ushort.MaxValue when tag 6 is absent,
                                    // maps to Unknown.
                                    if (nLicenseRead == 8) {
                                        LicenseItem licenseItem = new LicenseItem(stName, stCompany, nFirmCode, nProductCode, nFeatureMap,
                                            nState == 1 ? LicenseState.Activated : LicenseState.Unknown, stActivationURL, stDescription);
                                        licenses.Add(licenseItem);

                                        stName = string.Empty;
                                        stCompany = string.Empty;
                                        nFirmCode = uint.MaxValue;
                                        nProductCode = uint.MaxValue;
                                        nFeatureMap = uint.MaxValue;
                                        nState = ushort.MaxValue;
                                        stActivationURL = string.Empty;
                                        stDescription = string.Empty;
                                        nLicenseRead = 0;
                                    }
                                }
                            }
                            else if (tagReader.TagId == 0xFF7F) {
                                bDeviceAvailable = false;
                                throw new System.NotSupportedException(Strings.Lic_NotSupported);
                            }
                        }
                    }
                }
            } finally {
                Disconnect(connect);
            }

            bDeviceAvailable = bConnectedToDevice;
            return licenses.AsReadOnly();
        }
        /// <summary>
        /// Ensures a connection for one operation and returns a fresh token in connect. When the
        /// device is already connected, it reports success without connecting again. Otherwise it
        /// rejects an invalid address with a message, then attempts a shared connect with the same
        /// encrypted retry on CHS_PROTOCOL that the constructor uses.
        /// </summary>
        private bool Connect(out bool bDeviceAvailable, out object connect)
        {
            connect = new object();

            if (_onlineDevice.IsConnected == false) {
                IAddress addr = _onlineDevice.GetDeviceAddressInUse();
                if (DeviceAddressHandler.CheckIfValidAddressForConnection(addr) == false) {
                    APEnvironment.MessageService.Error(Strings.InvalidAddressSpecification, "Error_InvalidAddressSpecification");
                    bDeviceAvailable = false;
                    return false;
                }
                try {
                    try {
                        _onlineDevice.SharedConnect(connect);
                    } catch (OnlineManager2Exception ex) {
                        if (ex.ErrorCode == CHS_PROTOCOL) {
                            IOnlineDeviceSecurity security = _onlineDevice as IOnlineDeviceSecurity;

                            if (security != null) {
                                security.TryEncryptedCommunication = true;
                                _onlineDevice.SharedConnect(connect);

                                // After the retry, success is judged by IsConnected rather than by
                                // the absence of an exception.
                                bDeviceAvailable = _onlineDevice.IsConnected;
                                return _onlineDevice.IsConnected;
                            }
                        }
                        throw;
                    }
                } catch {
                    // Any exception, including one thrown by the retry, is shown as the combined
                    // dongle-loading and not-connected message and is reported as false.
                    APEnvironment.MessageService.Error(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "LoadingDeviceDonglesFailed") + " " +
                                                       APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ErrNotConnected"), "Error_LoadingDeviceDonglesFailed");
                    bDeviceAvailable = false;
                    return false;
                }

                bDeviceAvailable = _onlineDevice.IsConnected;

                return _onlineDevice.IsConnected;
            }

            bDeviceAvailable = true;
            return true;
        }

        /// <summary>
        /// Releases the shared connection registered under _owner by the constructor. Nothing
        /// happens if the device is no longer connected.
        /// </summary>
        public void Dispose()
        {
            if (_onlineDevice != null) {
                if (_onlineDevice.IsConnected) {
                    _onlineDevice.SharedDisconnect(_owner);
                }
            }
        }

        private readonly IOnlineDevice5 _onlineDevice;
        /// <summary>
        /// Token for the connection that lasts as long as the manager, kept separate from the
        /// per-operation tokens that Connect creates.
        /// </summary>
        private readonly object _owner = new object();
        /// <summary>
        /// Connect error code that triggers one retry with encrypted communication.
        /// </summary>
        private const int CHS_PROTOCOL = 0x183;

        /// <summary>
        /// Command numbers within service group 29; each reply must echo the same number in its
        /// header.
        /// </summary>
        private const int cs_ActivateUpdatedContextFilePrepareContextFileRequest = 3;
        private const int cs_ActivateUpdatedContextFileActivateUpdatedContext = 4;
        private const int cs_ActivateUpdatedContextFileGetDongleListRequest = 1;
        private const int cs_ActivateUpdatedContextFileGetProductLicenseListRequest = 2;
    }
}
