/*
 * Static helpers for device backup and restore. They convert device identification and version
 * values between text and numbers, and copy files between the host and the runtime with progress
 * reporting and cancellation. They also pack host files into zip entries, pick boot applications
 * from a backup's file list, and call the device's application services to save or restore
 * retains, list running applications and read the runtime version.
 * ActivateBootApplicationsAndRetains and CheckIfAnyAppIsRunning open and release their own shared
 * connection, while SaveRetains, RestoreRetains and GetTargetRuntimeVersion do not connect
 * themselves. File transfers and directory reads poll an async handle every 10 ms and process
 * window messages between polls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Xml.Serialization;
using System.Globalization;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Compression.Zip;
using PELTELOR.ElreVia.Compression.Checksums;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    /// <summary/>
    [SuppressMessage("Major Code Smell", "S1200:Classes should not be coupled to too many other classes (Single Responsibility Principle)", Justification = "FENVAVEL-83319")]
    internal static class BRHelper
    {
        /// <summary>Creates the device identification out of DeviceType, DeviceID, DeviceVersion.</summary>
        internal static IDeviceIdentification CreateDeviceIdentification(string stType, string stID, string stVersion)
        {
            uint uiType, uiID, uiVersion;
            // All three strings must parse as unsigned decimal integers. If any of them fails, for
            // example a negative number or hex digits, null is returned instead of a partial
            // identification.
            if (uint.TryParse(stType, out uiType) &&
                uint.TryParse(stID, out uiID) &&
                uint.TryParse(stVersion, out uiVersion))
            {
                return CreateDeviceIdentification(uiType, uiID, uiVersion);
            }
            return null;
        }

        /// <summary>Creates the device identification out of DeviceType, DeviceID, DeviceVersion.</summary>
        internal static IDeviceIdentification CreateDeviceIdentification(uint uiType, uint uiID, uint uiVersion)
        {
            try
            {
                // Any exception from the DeviceIdentification constructor is swallowed and becomes
                // a null result, so callers of either overload must check for null.
                return new DeviceIdentification((long)uiType, (long)uiID, (long)uiVersion);
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Unpacks a decimal-encoded 32-bit value into four byte-sized parts, most significant byte
        /// first. For example "50661376" (0x03050800) yields 3.5.8.0. Text that does not parse as a
        /// uint leaves the result at 0.0.0.0.
        /// </summary>
        internal static Version GetVersionFromRawString(string stRawVersion)
        {
            Version version = new Version(0, 0, 0, 0);
            uint uiVersion;
            if (uint.TryParse(stRawVersion, out uiVersion))
            {
                try
                {
                    // Masking each shifted value with 0xff keeps every part in the range 0..255.
                    version = new Version((int)(uiVersion >> 24) & 0xff, (int)(uiVersion >> 16) & 0xff, (int)(uiVersion >> 8) & 0xff, (int)uiVersion & 0xff);
                }
                catch
                {
                }
            }
            return version;
        }

        internal static string GetRawStringFromVersion(Version version)
        {
            uint uiVersion = (uint)(version.Major << 24) +
                (uint)(version.Minor << 16) +
                (uint)(version.Build << 8) +
                (uint)(version.Revision);

            if (uiVersion < 0)
                return "0";
            return uiVersion.ToString();
        }

        /// <summary>
        /// Reads the first four characters as hex and shifts them into the high 16 bits, then adds
        /// the remaining characters read as hex. For example "00120034" gives 0x00120034, returned
        /// as "1179700". Any parse or substring failure, such as a null string or one shorter than
        /// four characters, returns "0".
        /// </summary>
        internal static string GetRawIDfromIDString(string stID)
        {
            uint res = 0;
            try
            {
                res = ((uint.Parse(stID.Substring(0, 4), NumberStyles.HexNumber) << 16) +
                    uint.Parse(stID.Substring(4), NumberStyles.HexNumber));
            }
            catch { }
            return res.ToString();
        }

        /// <summary>
        /// Service group, service and tag numbers of the backup protocol. The reply group 160 is
        /// the request group 32 with bit 0x80 set, just as the private application reply group
        /// 0x0082 is 0x0002 with that bit set.
        /// </summary>
        internal const long SG_BACKUP = 32L;
        internal const long SG_BACKUP_REPLY = 160L;
        internal const int SRV_BACKUP_CAPABILITIES = 1;
        internal const int SRV_BACKUP_INFO = 2;
        internal const int SRV_BACKUP_START = 3;
        internal const int SRV_BACKUP_END = 4;
        internal const int SRV_RESTORE_REQ = 5;
        internal const int SRV_RESTORE_START = 6;
        internal const int SRV_RESTORE_END = 7;
        internal const int TAG_GLOBAL_ERROR = 65407;
        internal const int TAGBACKUP_GLOBAL_BLOCK = 142;
        internal const int TAGBACKUP_COMMAND = 15;
        internal const int TAGBACKUP_STATUS = 16;
        internal const int TAGBACKUP_DEVICE_INFO_BLOCK = 145;
        internal const int TAGBACKUP_APPLICATION_INFO_BLOCK = 146;
        internal const int TAGBACKUP_CMP_INFO_BLOCK = 147;
        internal const int TAGBACKUP_TARGET_IDENT = 20;
        internal const int TAGBACKUP_FILE_ENTRY = 21;
        internal const int TAGBACKUP_NAME = 22;
        internal const int TAGBACKUP_HANDLE = 23;
        internal const uint CMDBACKUP_NORMAL = 0;
        internal const uint CMDBACKUP_START = 1;
        internal const uint CMDBACKUP_CONTINUE = 2;
        internal const uint CMDBACKUP_ABORT = 3;
        internal const uint CMDBACKUP_FORCE = 4;
        /// <summary>
        /// These private application-service numbers and the result code are used only by
        /// SaveRetains and RestoreRetains.
        /// </summary>
        private const ushort COMMAND_GROUP_APP = 0x0002;
        private const ushort COMMAND_GROUP_APP_REPLY = 0x0082;
        private const ushort SRV_SAVE_RETAINS = 0x0036;
        private const ushort SRV_RESTORE_RETAINS = 0x0037;
        private const int TAG_APPL_RETAIN_STATE = 20;
        private const int TAG_BOOTPROJECT_APP_NAME = 112;
        private const int TAG_SERVICE_RESULT = 1;
        private const ushort RESULT_OK = 0;

        /// <summary>
        /// Chunk size AddFileToZip uses for each read from the host file and each write to the zip
        /// stream.
        /// </summary>
        internal const int BUFFER_SIZE_16K = 16384;
        internal const uint BACKUP_BIT_OPTIONAL = 0;
        internal const uint BACKUP_BIT_MANDATORY = 1;
        internal const uint BACKUP_BIT_REQUIRES_STOP = 2;
        internal const uint FLAG_DIRECTORY = 2;
        internal const uint FLAG_FILE = 0;
        internal const string PLC_LOGIC_PLACEHOLDER = "$PlcLogic$";
        internal const string BACKUP_FILE_PATH = "$TBF$";
        internal const string NO_INFO = "-";
        internal const string NO_BYTES = "0 bytes";
        internal const string DEVICE_TYPE = "DEVICE_TYPE=";
        internal const string DEVICE_ID = "DEVICE_ID=";
        internal const string DEVICE_VERSION = "DEVICE_VERSION=";
        internal const string MODE_APP = "APP";
        internal const string MODE_FW = "FW";
        internal const string MODE_SIMPLE = "SIMPLE";
        internal const string BACKUP_MODE = "BACKUP_MODE=";
        internal const string STOP = "STOP";
        internal const string MANDATORY = "MANDATORY";
        internal const string OPTIONAL = "OPTIONAL";
        internal const string OK = "OK";
        internal const string EXTENSION_CRC = ".CRC";
        internal const string EXTENSION_APP = ".APP";
        internal const string COMMENT_IDENTIFIER = "{COMMENT}";
        /// <summary>
        /// Folder name that GetTempDirectory places between the product path component and the
        /// caller's suffix.
        /// </summary>
        internal const string TEMP_DIRECTORY = "BackupAndRestoreFiles";
        internal const string META_INFO_FILE = "meta.info";
        internal const string BACKUP_FILE_EXTENSION = ".tbf";
        internal const string BACKUP_FILE_FILTER = "Backup Files|*.tbf|All files|*.*";

        // minimum runtime version that support backup and restore
        internal static readonly Version MINIMUM_REQUIRED_VERSION = new Version(3, 5, 8, 0);

        /// <summary>
        /// Formats a file size in bytes, KB or MB.
        /// </summary>
        internal static string GetWellFormattedFileSize(long nSize)
        {
            string stSize = nSize.ToString() + " bytes";
            // Thresholds are decimal but the divisors are binary, and the division truncates.
            // 10000 bytes stays "10000 bytes", 20000 gives "19 KB (20000 bytes)", and 15000000
            // gives "14 MB (15000000 bytes)".
            if (nSize > 10000000L)
            {
                stSize = (nSize / 1048576L).ToString() + " MB (" + nSize.ToString() + " bytes)";
            }
            else if (nSize > 10000L)
            {
                stSize = (nSize / 1024L).ToString() + " KB (" + nSize.ToString() + " bytes)";
            }
            return stSize;
        }

        /// <summary>
        /// Generates a path for temporary files in local system.
        /// ELREVIA\PRODUCT_DIR\TEMP\SUFFIX\
        /// </summary>
        /// <param name="stSuffix">Suffix of the path</param>
        /// <returns>Valid directory</returns>
        internal static string GetTempDirectory(string stSuffix)
        {
            // Builds <user temp>\<product component>\BackupAndRestoreFiles\<suffix>.
            string stPath = Path.GetTempPath();
            stPath = Path.Combine(stPath, ((IEngine3)APEnvironment.Engine).OEMCustomization.ProductPathComponent);
            stPath = Path.Combine(stPath, TEMP_DIRECTORY);
            stPath = Path.Combine(stPath, stSuffix);
            // CreateDirectory also creates any missing intermediate folders, and a repeated call
            // with the same suffix just returns the existing path.
            if (!Directory.Exists(stPath))
            {
                Directory.CreateDirectory(stPath);
            }
            return stPath;
        }


        /// <summary>
        ///  Sends file to device
        /// </summary>
        [SuppressMessage("Critical Code Smell", "S3776:Cognitive Complexity of methods should not be too high", Justification = "FENVAVEL-83319")]
        internal static bool ExecuteFileTransferToDevice(IOnlineDevice10 online, string stPathHost, string stPathRts, IProgressCallback callback)
        {
            // lTotal starts at -1 until GetProgress fills it. uiPreviousDownloadedBytes holds the
            // last reported byte count so that TaskProgress receives increments rather than
            // running totals.
            long lTransferred = 0L;
            long lTotal = -1L;
            long uiPreviousDownloadedBytes = 0L;
            try
            {
                // The host file is opened first because its length is the total announced to the
                // callback. The finally block below closes it once polling ends.
                AuthFileStream streamIn = new AuthFileStream(stPathHost, FileMode.Open);
                IAsyncResult iar;
                DownloadProgress pgs;

                if (callback != null)
                {
                    callback.NextTask(string.Concat(new string[]
					{
						PELTELOR.ElreVia.DeviceCommunicationEditor.Strings.FileTransfer,
						": ",
						stPathRts
					}), (int)streamIn.Length, " bytes");
                }

                IFileDownload2 dwl = online.CreateFileDownload(streamIn, stPathRts) as IFileDownload2;

                if (dwl is ICheckedFileTransfer)
                {
                    (dwl as ICheckedFileTransfer).DisableCheckedFileTransfer();
                }

                // Starts the download asynchronously; the loop below checks its wait handle every
                // 10 ms until completion.
                iar = dwl.BeginDownload(true, null, null);
                try
                {
                    while (!iar.AsyncWaitHandle.WaitOne(10, false))
                    {
                        dwl.GetProgress(iar, out pgs, out lTransferred, out lTotal);
                        if (callback != null)
                        {
                            switch (pgs)
                            {
                                case DownloadProgress.ReadingFileInfo:
                                    callback.TaskProgress(Strings.ReadingFileInfo, 0);
                                    break;
                                case DownloadProgress.Starting:
                                    callback.TaskProgress(Strings.FileTransferInitialize, 0);
                                    break;
                                case DownloadProgress.Flashing:
                                    // The increment is measured from the previous Flashing poll.
                                    // With totals of 16384 and then 40000 bytes, the callback
                                    // receives 16384 and then 23616.
                                    callback.TaskProgress(Strings.FileTransferDownload, (int)(lTransferred - uiPreviousDownloadedBytes));
                                    uiPreviousDownloadedBytes = lTransferred;
                                    break;
                                case DownloadProgress.Finishing:
                                    callback.TaskProgress(Strings.FileTansferFinish, 0);
                                    break;
                            }

                            // Abort is checked on each poll, but only when a callback exists. The
                            // download is cancelled before the exception leaves the loop, so
                            // EndDownload is not reached on abort.
                            if (callback.Aborting)
                            {
                                dwl.CancelDownload(iar);
                                throw new CancelledByUserException();
                            }
                        }

                        // Processes pending window messages between polls, because the waiting
                        // happens on the calling thread.
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
                catch (Exception e)
                {
                    iar = null;
                    throw e;
                }
                finally
                {
                    streamIn.Close();
                }
                // Reached only when polling finished without an exception and the host stream has
                // been closed.
                dwl.EndDownload(iar);
            }
            catch (Exception e)
            {
                // Online-manager errors and user cancellation are rethrown as they are. Every
                // other failure, including one from EndDownload, becomes a
                // BackupAndRestoreException naming the runtime path. The method therefore either
                // returns true or throws.
                if (e is OnlineManagerException || e is CancelledByUserException)
                    throw e;
                else
                    throw new BackupAndRestoreException(String.Format(Strings.BackupAndRestore_Aborting_FileTransferFailed, stPathRts));

            }
            return true;
        }


        /// <summary>
        /// Fetches file from device
        /// </summary>
        [SuppressMessage("Critical Code Smell", "S3776:Cognitive Complexity of methods should not be too high", Justification = "FENVAVEL-83319")]
        internal static bool ExecuteFileTransferFromDevice(IOnlineDevice10 online, string stPathHost, string stPathRts, IProgressCallback callback)
        {
            try
            {
                // FileMode.Create creates the host file or overwrites an existing one before the
                // upload begins.
                AuthFileStream streamOut = new AuthFileStream(stPathHost, FileMode.Create);
                long lTransferred = 0L;
                long lTotal = -1L;
                long uiPreviousUploadedBytes = 0L;
                bool firstUploadTask = true;
                IFileUpload2 fup = online.CreateFileUpload(streamOut, stPathRts) as IFileUpload2;

                // Upload objects that implement IFileUpload3 also receive the host path, in
                // addition to the stream.
                if (fup is IFileUpload3)
                {
                    (fup as IFileUpload3).SetHostPath(stPathHost);
                }

                if (fup is ICheckedFileTransfer)
                {
                    (fup as ICheckedFileTransfer).DisableCheckedFileTransfer();
                }
                IAsyncResult iar = fup.BeginUpload(true, null, null);

                try
                {
                    if (callback != null)
                    {
                        // The total is unknown at first (-1); a second task with the real size
                        // lTotal is started on the first Flashing report.
                        callback.NextTask(string.Concat(new string[]
					    {
						    Strings.FileTransfer,
						    ": ",
						    stPathRts
					    }), -1, "");
                    }

                    while (!iar.AsyncWaitHandle.WaitOne(10, false))
                    {
                        fup.GetProgress(iar, out UploadProgress pgs, out lTransferred, out lTotal);
                        if (callback != null)
                        {
                            switch (pgs)
                            {
                                case UploadProgress.ReadingFileInfo:
                                    callback.TaskProgress(Strings.ReadingFileInfo, 0);
                                    break;
                                case UploadProgress.Starting:
                                    callback.TaskProgress(Strings.FileTransferInitialize, 0);
                                    break;
                                case UploadProgress.Flashing:
                                    if (firstUploadTask)
                                    {
                                        callback.NextTask(string.Concat(new string[]
						                {
							                Strings.FileTransfer,
							                ": ",
							                stPathRts
						                }), (int)lTotal, " bytes");
                                        firstUploadTask = false;
                                    }
                                    // As in the download, TaskProgress receives the bytes added
                                    // since the previous Flashing poll, not the running total.
                                    callback.TaskProgress(Strings.FileTransferUpload, (int)(lTransferred - uiPreviousUploadedBytes));
                                    uiPreviousUploadedBytes = lTransferred;
                                    break;
                                case UploadProgress.Finishing:
                                    callback.TaskProgress(Strings.FileTansferFinish, 0);
                                    break;
                            }

                            if (callback.Aborting)
                            {
                                fup.CancelUpload(iar);
                                throw new CancelledByUserException();
                            }
                        }
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
                catch (Exception)
                {
                    iar = null;
                    throw;
                }
                finally
                {
                    streamOut.Close();
                }
                // Reached only when polling ended normally and the host stream has been closed.
                fup.EndUpload(iar);
            }
            catch (Exception e)
            {
                // Same exception mapping as the download: online-manager errors and cancellation
                // pass through, and anything else becomes a BackupAndRestoreException naming the
                // runtime path.
                if (e is OnlineManagerException || e is CancelledByUserException)
                    throw;
                else
                    throw new BackupAndRestoreException(String.Format(Strings.BackupAndRestore_Aborting_FileTransferFailed, stPathRts));
            }

            return true;
        }

        [SuppressMessage("Automation Platform", "AP0034:Use static methods from PELTELOR.ElreVia.Utilities.AuthFile instead of using System.IO.File.", Justification = "FENVAVEL-83319")]
        internal static void AddFileToZip(ZipOutputStream stream, string stHostFilaAndPath, string stEntryName, IProgressCallback callback)
        {
            // Copies one host file into a single zip entry in 16 KB chunks. The CRC-32 is computed
            // from the same chunks and stored on the entry after the last one.
            Crc32 crc = new Crc32();
            AuthFileStream fs = null;
            try
            {
                fs = AuthFile.OpenRead(stHostFilaAndPath);
                byte[] buffer = new byte[BUFFER_SIZE_16K];
                ZipEntry entry = new ZipEntry(stEntryName);
                // Entry metadata comes from the host file: its last write time, and its length as
                // the entry size.
                entry.DateTime = File.GetLastWriteTime(stHostFilaAndPath);
                entry.Size = fs.Length;

                // If any character of the entry name lies above 7-bit ASCII, the entry is flagged
                // as Unicode text. The scan stops at the first such character.
                for (int i = 0; i < stEntryName.Length; i++)
                {
                    if (stEntryName[i] > 127)
                    {
                        entry.BitFlags |= GeneralBitFlags.UnicodeText;
                        break;
                    }
                }

                // The entry must be opened on the stream before any data is written, so the chunks
                // land in this entry.
                stream.PutNextEntry(entry);

                int count = 0;
                do
                {
                    count = fs.Read(buffer, 0, BUFFER_SIZE_16K);
                    if (count == 0)
                    {
                        break;
                    }
                    if (callback != null)
                    {
                        // On abort the loop simply stops without raising an exception. The entry
                        // keeps the bytes written so far, and the CRC is set from those bytes.
                        if (callback.Aborting)
                        {
                            break;
                        }
                        // The callback receives each chunk length, so a 40000-byte file reports
                        // 16384, 16384 and 7232.
                        callback.TaskProgress(Strings.BackupAndRestore_ZippingFile, count);
                    }

                    stream.Write(buffer, 0, count);
                    crc.Update(buffer, 0, count);
                }
                while (true);

                entry.Crc = crc.Value;
                stream.Flush();
            }
            finally
            {
                // The host file is closed even when reading or writing throws. The zip stream is
                // not closed here, so the caller can add further entries.
                if (fs != null)
                    fs.Close();
            }
        }

        /// <summary>
        /// Returns base names whose .APP or .CRC entry has been seen a second time, as happens for
        /// a matching pair. For entries "app/Main.app" and "app/Main.crc" the result contains
        /// "Main", while a lone "Other.app" is left out. A null info raises ArgumentException.
        /// </summary>
        [SuppressMessage("Critical Code Smell", "S3776:Cognitive Complexity of methods should not be too high", Justification = "FENVAVEL-83319")]
        internal static IList<string> GetValidBootApplications(IBackupAndRestoreInformation info)
        {
            if (info == null)
            {
                throw new ArgumentException("Backup Info is null!");
            }

            LDictionary<string, bool> dictionary = new LDictionary<string, bool>();
            IList<string> listBootProjectNames = new LList<string>();

            foreach (IBackupFileEntry item in info.FileEntries)
            {
                // Forward slashes become backslashes so that Path.GetFileName strips the folder
                // part of device paths written with '/'.
                string stFile = item.Path.Replace(@"/", @"\");
                stFile = Path.GetFileName(stFile);
                string stFileName = Path.GetFileNameWithoutExtension(stFile);

                // only files without sub extension
                if (stFile.IndexOf(".") == stFile.LastIndexOf("."))
                {
                    // The extension check is case-insensitive through ToUpperInvariant. Names with
                    // any other extension are ignored.
                    if (stFile.ToUpperInvariant().EndsWith(BRHelper.EXTENSION_APP))
                    {
                        // The first sighting of a name records false; any later sighting flips it
                        // to true.
                        if (dictionary.ContainsKey(stFileName))
                        {
                            dictionary[stFileName] = true;
                        }
                        else
                        {
                            dictionary.Add(stFileName, false);
                        }
                    }
                    else if (stFile.ToUpperInvariant().EndsWith(BRHelper.EXTENSION_CRC))
                    {
                        if (dictionary.ContainsKey(stFileName))
                        {
                            dictionary[stFileName] = true;
                        }
                        else
                        {
                            dictionary.Add(stFileName, false);
                        }
                    }
                }
            }
            foreach (KeyValuePair<string, bool> pair in dictionary)
            {
                if (pair.Value == true)
                {
                    listBootProjectNames.Add(pair.Key);
                }
            }

            return listBootProjectNames;
        }

        internal static IList<string> GetAllApplicationsInProject()
        {
            IList<string> appNames = new List<string>();
            IProject primary = APEnvironment.Engine.Projects.PrimaryProject;
            // Every object of the primary project is checked, and the name of each one whose type
            // implements IApplicationObject is collected.
            int handle = primary.Handle;
            foreach (Guid guidObject in APEnvironment.ObjectMgr.GetAllObjects(handle))
            {
                IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(handle, guidObject);
                if (typeof(PELTELOR.ElreVia.ApplicationObject.IApplicationObject).IsAssignableFrom(mos.ObjectType))
                {
                    appNames.Add(mos.Name);
                }
            }
            return appNames;
        }

        /// <summary>
        /// Opens a shared connection and restores retains for the given applications. When
        /// bActivateBootApps is set and the list is not empty, it also rewrites the CmpApp
        /// Application.N settings so the names become entries 1, 2, 3 and so on in list order.
        /// stActivatedApps receives one " - name" line per written application.
        /// </summary>
        internal static void ActivateBootApplicationsAndRetains(IOnlineDevice10 online, IList<string> validApplications, bool bActivateBootApps, out string stActivatedApps)
        {
            stActivatedApps = "";
            if (online == null || validApplications == null)
            {
                throw new ArgumentException("Online device or application info is null!");
            }
            // A new object is the token for this shared connection; the same instance is passed to
            // SharedDisconnect in the finally block.
            object pSharedConnection = new object();

            // connect using shared connection
            try
            {
                online.SharedConnect(pSharedConnection);

                // RestoreRetains swallows its own errors and its result is ignored here, so a
                // retain failure does not stop the activation.
                RestoreRetains(online, validApplications);

                if (bActivateBootApps && validApplications.Count > 0)
                {
                    // first remove all apps
                    for (int i = 10; i > 0; i--)
                    {
                        // Application.10 down to Application.1 are removed first, so entries from
                        // a previous configuration do not remain beside the new ones.
                        PELTELOR.ElreVia.DeviceCommunicationEditor.GatewayConfig.ConfigHandler.RemoveConfigString(online, "CmpApp", "Application." + i.ToString());
                    }

                    // write boot applications to PLC
                    int j = 1;
                    foreach (string stAppName in validApplications)
                    {
                        // Numbering starts at 1 and follows the order of validApplications.
                        PELTELOR.ElreVia.DeviceCommunicationEditor.GatewayConfig.ConfigHandler.WriteConfigString(online, "CmpApp", "Application." + j.ToString(), stAppName);
                        j++;
                        stActivatedApps += " - " + stAppName + Environment.NewLine;
                    }
                }
            }
            finally
            {
                // release shared connection
                if (online.IsConnected)
                {
                    // SharedDisconnect is skipped when the device no longer reports a connection.
                    online.SharedDisconnect(pSharedConnection);
                }
            }
        }

        /// <summary>
        /// Returns true if any application is in Run, SingleCycle, Breakpoint or Detached state.
        /// The names and state texts of those applications fill the two output lists at matching
        /// indices, and Breakpoint and Detached share one display text.
        /// </summary>
        internal static bool CheckIfAnyAppIsRunning(IOnlineDevice10 online, out IList<string> listNames, out IList<string> listStates)
        {
            if (online == null)
            {
                throw new ArgumentException("Online device must not be null!");
            }
            listNames = new LList<string>();
            listStates = new LList<string>();
            string[] names = null;
            ApplicationState[] states = null;

            object pSharedConnection = new object();

            // connect using shared connection
            try
            {
                online.SharedConnect(pSharedConnection);
                // The connection is released right after this read, so the evaluation below works
                // only on the local arrays.
                online.ReadApplicationList(out names, out states);
            }
            finally
            {
                // release shared connection
                if (online.IsConnected)
                {
                    online.SharedDisconnect(pSharedConnection);
                }
            }

            bool bAnyAppRunning = false;
            // If either array is missing or the lengths differ, nothing is evaluated and false is
            // returned with both lists empty.
            if (states != null && names != null && names.Length == states.Length)
            {
                for (int i = 0; i < states.Length; i++)
                {
                    if (states[i] == ApplicationState.Run)
                    {
                        listNames.Add(names[i]);
                        listStates.Add(Strings.Application_State_Run);
                        bAnyAppRunning = true;
                    }
                    else if (states[i] == ApplicationState.SingleCycle)
                    {
                        listNames.Add(names[i]);
                        listStates.Add(Strings.Application_State_Single_Cycle);
                        bAnyAppRunning = true;
                    }
                    else if (states[i] == ApplicationState.Breakpoint || states[i] == ApplicationState.Detached)
                    {
                        listNames.Add(names[i]);
                        listStates.Add(Strings.Application_State_Breakpoint);
                        bAnyAppRunning = true;
                    }
                }
            }
            return bAnyAppRunning;
        }

        /// <summary>
        /// Sends the save-retains service with the RetainState as a 16-bit value in tag 20, then
        /// looks for result tag 1 in a reply of group 0x0082. It returns true only when that result
        /// is 0. Only CancelledByUserException propagates; a non-zero result, another reply group
        /// or any other exception ends in false.
        /// </summary>
        internal static bool SaveRetains(IOnlineDevice10 connectedOnlineDevice, RetainState state)
        {
            bool result = false;
            try
            {
                ITaggedServiceWriter serviceWriter = connectedOnlineDevice.CreateService(COMMAND_GROUP_APP, SRV_SAVE_RETAINS);
                IDataNodeWriter dataWriter = serviceWriter.AddDataTag(TAG_APPL_RETAIN_STATE, ContentAlignment.Align40);
                dataWriter.Write((ushort)state);
                // Pads the tag content after the 2-byte value to the alignment requested for the
                // tag.
                dataWriter.AlignWithFillByte(0);
                IServiceReader serviceReader = connectedOnlineDevice.ExecuteService(serviceWriter);
                if (serviceReader.Header.CommandGroup == COMMAND_GROUP_APP_REPLY)
                {
                    foreach (IServiceTagReader tagReader in serviceReader)
                    {
                        if (tagReader.TagId == TAG_SERVICE_RESULT)
                        {
                            if (tagReader.ReadUShort() == RESULT_OK)
                            {
                                result = true;
                            }
                            else
                            {
                                throw new BackupAndRestoreException(Strings.BackupAndRestore_ErrorSavingRetains);
                            }
                        }
                    }
                }

            }
            catch (CancelledByUserException)
            {
                throw;
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Sends one restore-retains request that carries each application name as ASCII text in
        /// its own tag 112. It returns true only when the reply's result tag holds 0. A null or
        /// empty list sends nothing and returns false, and every exception, cancellation included,
        /// is swallowed into false.
        /// </summary>
        [SuppressMessage("Critical Code Smell", "S3776:Cognitive Complexity of methods should not be too high", Justification = "FENVAVEL-83319")]
        internal static bool RestoreRetains(IOnlineDevice10 connectedOnlineDevice, IList<string> validApplications)
        {
            bool result = false;
            try
            {
                if (validApplications != null && validApplications.Count > 0)
                {
                    ITaggedServiceWriter serviceWriter = connectedOnlineDevice.CreateService(COMMAND_GROUP_APP, SRV_RESTORE_RETAINS);
                    foreach (string item in validApplications)
                    {
                        IDataNodeWriter dataWriter = serviceWriter.AddDataTag(TAG_BOOTPROJECT_APP_NAME, ContentAlignment.Align40);
                        dataWriter.Write(item, Encoding.ASCII);
                        dataWriter.AlignWithFillByte(0);
                    }
                    IServiceReader serviceReader = connectedOnlineDevice.ExecuteService(serviceWriter);
                    if (serviceReader.Header.CommandGroup == COMMAND_GROUP_APP_REPLY)
                    {
                        foreach (IServiceTagReader tagReader in serviceReader)
                        {
                            if (tagReader.TagId == TAG_SERVICE_RESULT)
                            {
                                if (tagReader.ReadUShort() == RESULT_OK)
                                {
                                    result = true;
                                }
                                else
                                {
                                    throw new BackupAndRestoreException(Strings.BackupAndRestore_ErroRestoringRetains);
                                }
                            }
                        }
                    }
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Returns the version of the runtime on the target.
        /// </summary>
        internal static Version GetTargetRuntimeVersion(IOnlineDevice10 connectedOnlineDevice)
        {
            Version currentInstanceVersion = new Version("0.0.0.0");
            try
            {
                // Service group 1, service 1, with tag 1 holding three zero 32-bit values; the
                // reply's tag 6 value is read as the version.
                ITaggedServiceWriter serviceWriter = connectedOnlineDevice.CreateService(1L, 1);
                uint uiCompID = 0;
                uint uiVersion = 0;
                uint uiInstanceCookie = 0;
                IDataNodeWriter instanceInfoBlock = serviceWriter.AddDataTag(1, ContentAlignment.Align40);
                instanceInfoBlock.Write(uiCompID);
                instanceInfoBlock.Write(uiVersion);
                instanceInfoBlock.Write(uiInstanceCookie);
                IServiceReader serviceReader = connectedOnlineDevice.ExecuteService(serviceWriter);
                // If several tag 6 entries arrive, the last non-zero one determines the result.
                foreach (IServiceTagReader tagReader in serviceReader)
                {
                    if (tagReader.TagId == 6)
                    {
                        uint uiCmpID = tagReader.ReadUInt();
                        if (uiCmpID > 0)
                        {
                            currentInstanceVersion = new Version(String.Format("{0}.{1}.{2}.{3}",
                                (uiCmpID >> 24) & 0xff,
                                (uiCmpID >> 16) & 0xff,
                                (uiCmpID >> 8) & 0xff,
                                (uiCmpID) & 0xff));
                        }
                    }
                }
            }
            catch { }
            return currentInstanceVersion;
        }

        /// <summary>
        /// Waits at most about 10 seconds, in 10 ms steps, while processing window messages.
        /// EndGetDirectoryInfo is then called whether or not the request has signalled completion.
        /// </summary>
        internal static IDirInfo[] GetDirectoryInfos(IDirectoryFunctionService dfs, string stRtsPath)
        {
            DateTime now = DateTime.Now;
            TimeSpan timeSpan = new TimeSpan(0, 0, 10);
            IAsyncResult asyncResult = dfs.BeginGetDirectoryInfos(null, null, stRtsPath, true);
            while (!asyncResult.AsyncWaitHandle.WaitOne(10, false))
            {
                System.Windows.Forms.Application.DoEvents();
                DateTime current = DateTime.Now;
                // The wait also ends if the clock moves backwards, because a negative difference
                // would not exceed the 10-second limit until the clock caught up.
                if (current < now || current - now > timeSpan)
                {
                    break;
                }
            }
            return dfs.EndGetDirectoryInfo(asyncResult);
        }
    }
}
