/*
 * Backs up files from a connected device into a local zip archive with a meta.info index, and
 * restores such an archive to the device. Each device operation opens a shared connection under a
 * fresh key object and releases it in a finally block. The device's capabilities decide where the
 * file list comes from: a recursive walk of the "$PlcLogic$" directory, or a paged tagged service.
 * SaveMetaInfoFile writes meta.info and LoadMetaInfoFile parses it back, using the same line
 * format. Invoke must run before any other call, because it sets the device, the UI mode and the
 * short session id that names the temporary staging directory.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Compression.Zip;


namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
	#region IBackupService

	/// <summary>
	/// This service is responsible for backing up the online application of a device.
	/// </summary>
	[TypeGuid("{C3FD6E5F-695D-46E9-8998-E63453418287}")]
	[SuppressMessage("Major Code Smell", "S1200:Classes should not be coupled to too many other classes (Single Responsibility Principle)", Justification = "FENVAVEL-83319")]
	public class BackupAndRestoreService : IBackupAndRestoreService
	{
		/// <summary>
		/// Set by Invoke. When true, the NoUI entry points are allowed and
		/// SelectBackupFileToLoadFromDevice takes the first backup instead of showing the selection
		/// dialog.
		/// </summary>
		private bool _bRunNoUI = false;
		/// <summary>
		/// Built only in UI mode, so it stays null when Invoke gets bRunNoUI true; Shutdown and the
		/// Control property both handle that null.
		/// </summary>
		private BackupAndRestoreControl _control = null;

		/// <summary>
		/// Device that every device operation connects to. Invoke assigns it, and the methods that
		/// talk to the device use it without a null check.
		/// </summary>
		private PELTELOR.ElreVia.Core.Online.IOnlineDevice11 _online;

		#region IBackupAndRestoreService

		/// <summary>
		/// The control of the service.
		/// </summary>
		public System.Windows.Forms.Control Control
		{
			// Returns null in no-UI mode, since the control is only built when Invoke receives
			// bRunNoUI false.
			get { return _control; }
		}

		/// <summary>
		/// Invokes the BackupAndRestore service of the transfer control.
		/// </summary>
		/// <param name="online">The <see cref="IOnlineDevice"/> object with which this service shall work</param>
		/// <param name="bRunNoUI">True invokes the service as service without a user interface, false otherwise</param>
		public void Invoke(PELTELOR.ElreVia.Core.Online.IOnlineDevice11 online, bool bRunNoUI)
		{
			if (online == null)
				throw new ArgumentException("Online device must not be null.", "online");

			_online = online;
			_bRunNoUI = bRunNoUI;
			// Uses the first eight characters of a new GUID as the session id. The backup,
			// device-download and disc-load methods replace it again, so each of them stages into
			// its own temporary subdirectory. Restore does not replace it, so it extracts into the
			// directory of the most recent session.
			_stSessionGuid = Guid.NewGuid().ToString().Substring(0, 8);

            if (!_bRunNoUI)
            {
                // UI mode only: the control is created for the given device and receives this
                // service instance.
                _control = new BackupAndRestoreControl(online, true, this);
            }
		}

		/// <summary>
		/// Calls when the service shuts down.
		/// </summary>
        public void Shutdown()
        {
            // Shuts the control down first, then recursively removes the temporary directory
            // returned for an empty session id. Any failure while deleting is ignored, so it
            // cannot stop the shutdown.
            if (_control != null)
                _control.Shutdown();

            try
            {
                string stTempDirectory = BRHelper.GetTempDirectory(string.Empty);
                if (Directory.Exists(stTempDirectory))
                    Directory.Delete(stTempDirectory, true);
            }
            catch
            {
            }
        }

		#endregion

		#region IBackupAndRestoreService (NO UI)

        /// <summary>
        /// Reads all backup files information of the device.
        /// </summary>
        /// <returns>The backup file info object.</returns>
        public IBackupAndRestoreInformation ReadBackupInformationFromDeviceNoUI()
        {
            // Each NoUI wrapper first checks that Invoke selected no-UI mode, then delegates to
            // the internal method without a progress callback.
            CheckInvalidUIMode();

            return ReadBackupInformationFromDevice();
        }
		
		/// <summary>
		/// Starts the creation of a backup file.
		/// This call creates a file on the device which contains the backup information of the online application.
		/// </summary>
		/// <param name="info">The <see cref="IBackupAndRestoreInformation"/> object to write.</param>
		/// <param name="stPathAndFileName">The file and path to write the backup.</param>
        /// <exception cref="System.Exception">Thrown when an error occurs.</exception>
        public void StartCreatingBackupFileNoUI(IBackupAndRestoreInformation info, string stPathAndFileName)
		{
			CheckInvalidUIMode();

            // A null callback turns off both progress reporting and the user-abort checks inside
            // the backup.
            StartCreatingBackupFile(info, stPathAndFileName, null);
		}

		/// <summary>
		/// Ends the creation of a backup file.
		/// </summary>
		/// <param name="bError">Indicates if there was an error before.</param>
        public void EndCreatingBackupFileNoUI(bool bError)
		{
			CheckInvalidUIMode();

            EndCreatingBackupFile(bError);
        }

		/// <summary>
		/// Loads and restores a backup file to the device.
		/// </summary>
		/// <param name="bForce">Indicates whether the restoration of the application should be forced.</param>
		/// <param name="bActivateBootApps">Indicates whether the restored boot applications should be set as boot applications on the device.</param>
		/// <param name="info">The <see cref="IBackupAndRestoreInformation"/> object to load.</param>
        /// <exception cref="System.Exception">Thrown when an error occurs.</exception>
        public void StartRestoreToDeviceNoUI(bool bForce, bool bActivateBootApps, IBackupAndRestoreInformation info)
        {
            CheckInvalidUIMode();

            string stActivatedApps;
            // The semicolon-separated list of activated boot applications is produced but not
            // returned by this no-UI entry point.
            StartRestoreToDevice(bForce, bActivateBootApps, info, null, out stActivatedApps);
        }

        /// <summary>
        /// Ends the creation of a backup file.
        /// </summary>
        /// <param name="bError">Indicates if there was an error before.</param>
        public void EndRestoreToDeviceNoUI(bool bError)
        {
            CheckInvalidUIMode();

            EndRestoreToDevice(bError);
        }

        /// <summary>
		/// Gets the <see cref="IBackupAndRestoreInformation"/> from a backup file.
        /// <param name="stPathAndFileName">The full file and path to extract the backup information from.</param>
		/// <returns><see cref="IBackupAndRestoreInformation"/> loaded from the backup file.</returns>
        /// </summary> 
        public IBackupAndRestoreInformation GetInformationFromBackupFile(string stPathAndFileName)
        {
            // Unlike the other public readers, this has no UI-mode check, so it works in both
            // modes; meta.info is staged under the current session id.
            return ExtractMetaInfoFromBackupFile(stPathAndFileName);
        }

        #endregion

        #region INTERNAL

		/// <summary>
		/// Starts the creation of a backup file.
		/// This call creates a file on the device which contains the backup information of the online application.
		/// </summary>
		/// <param name="info">The <see cref="IBackupAndRestoreInformation"/> object to write.</param>
		/// <param name="stPathAndFileName">The file and path to write the backup.</param>
        /// <param name="callback">The optional callback to upadte a progress container.</param>
        /// <exception cref="System.Exception">Thrown when an error occurs.</exception>
        [SuppressMessage("Critical Code Smell", "S3776:Cognitive Complexity of methods should not be too high", Justification = "FENVAVEL-83319")]
        internal void StartCreatingBackupFile(IBackupAndRestoreInformation info, string stPathAndFileName, IProgressCallback callback)
        {
			// Validates the description, writes meta.info into a fresh temporary directory,
			// downloads every listed file from the device into that directory, then packs
			// meta.info followed by the files into the zip at stPathAndFileName.
			Debug.WriteLine("START BACKUP");

			// Validation runs before connecting, so an invalid description throws without touching
			// the device.
			if (info == null || info.DeviceIdentification == null)
				throw new BackupAndRestoreException(Strings.BackupAndRestore_InvalidDeviceIdent);

			if (info.FileEntries == null || info.FileEntries.Count == 0)
				throw new BackupAndRestoreException(Strings.BackupAndRestore_NoFilesToBackup);

			// A fresh key object pairs this SharedConnect with the SharedDisconnect in the finally
			// block.
			object key = new object();

			_stSessionGuid = Guid.NewGuid().ToString().Substring(0, 8);
			string stZipTempDirectory = BRHelper.GetTempDirectory(_stSessionGuid);

			string stMetaInfoFile = Path.Combine(stZipTempDirectory, "meta.info");
			// Written before connecting. The cast requires the concrete
			// BackupAndRestoreInformation type and throws InvalidCastException for any other
			// implementation, outside the try block.
			SaveMetaInfoFile(stMetaInfoFile, (BackupAndRestoreInformation)info);

			try
			{
				_online.SharedConnect(key);

				// The progress container becomes abortable only once connected, so the user can
				// cancel during transfer and zipping.
				if (callback != null)
					callback.Abortable = true;

				// save retains - before ftf
				BRHelper.SaveRetains(_online, RetainState.BeforeFileTransfer);

				// backup files to temporary directory
				foreach (IBackupFileEntry entry in info.FileEntries)
				{
					// Device paths use forward slashes; replacing them with backslashes makes the
					// temp tree mirror the device tree, e.g. "$PlcLogic$/App/a.app" becomes
					// <temp>\$PlcLogic$\App\a.app.
					string stTempFile = Path.Combine(stZipTempDirectory, entry.Path.Replace("/", "\\"));

					if (!Directory.Exists(Path.GetDirectoryName(stTempFile)))
						Directory.CreateDirectory(Path.GetDirectoryName(stTempFile));

					// All downloads finish before the archive is opened, so a failed or aborted
					// transfer leaves the target file untouched.
					BRHelper.ExecuteFileTransferFromDevice(_online, stTempFile, entry.Path, callback);
				}

				// FileMode.Create overwrites any existing archive at the target path.
				using (AuthFileStream fs = new AuthFileStream(stPathAndFileName, FileMode.Create))
				{
					// meta.info goes in first under its fixed name, which
					// ExtractMetaInfoFromBackupFile looks up when the archive is read back.
					ZipOutputStream zipFile = new ZipOutputStream(fs);

					// add meta info file to zip file
					BRHelper.AddFileToZip(zipFile, stMetaInfoFile, "meta.info", callback);

					// add backup files to zip file
					foreach (IBackupFileEntry entry in info.FileEntries)
					{
						// Progress is sized by the device-reported file size. The int cast wraps
						// for sizes above int.MaxValue.
						if (callback != null)
							callback.NextTask(Strings.BackupAndRestore_BackupInProgress + ": " + entry.Path, (int)entry.FileSize, " bytes");

						string stFullPath = Path.Combine(stZipTempDirectory, entry.Path.Replace("/", "\\"));
						// Archive entry names use backslashes, which is why the restore looks each
						// entry up under both separator forms.
						BRHelper.AddFileToZip(zipFile, stFullPath, entry.Path.Replace("/", "\\"), callback);

						// Abort is checked after each file is added, so cancelling throws
						// CancelledByUserException and the partly written archive stays on disk.
						if (callback != null && callback.Aborting)
							throw new CancelledByUserException();
					}

					// Finish writes the zip central directory; without it ZipFile could not open
					// the archive when restoring or reading meta.info.
					zipFile.Flush();
					zipFile.Finish();
				}

				// Retains are saved a second time, only when every download and the whole archive
				// succeeded.
				BRHelper.SaveRetains(_online, RetainState.AfterFileTransfer);
			}
			finally
			{
				// Disconnects only if still connected and ignores any error there, so a disconnect
				// failure never replaces the exception that left the try block.
				try { if (_online.IsConnected) _online.SharedDisconnect(key); } catch { }
			}
		}

		/// <summary>
		/// Ends the creation of a backup file.
		/// </summary>
		/// <param name="bError">Indicates if there was an error before.</param>
        internal void EndCreatingBackupFile(bool bError)
		{
			// Only writes a debug line; bError is not read.
			Debug.WriteLine("END BACKUP");
		}

		/// <summary>
		/// Loads and restores a backup file to the device.
		/// </summary>
        /// <param name="bForce">Forces the restoration.</param>
		/// <param name="bActivateBootApps">Indicates whether the restored boot applications should be set as boot applications on the device.</param>
		/// <param name="info">The <see cref="IBackupAndRestoreInformation"/> object to load.</param>
        /// <param name="callback">The optional callback to upadte a progress container.</param>
        /// <param name="stActivatedApps">Returns a semicolon separated string of all activated boot applications.</param>
        /// <exception cref="System.Exception">Thrown when an error occurs.</exception>
        [SuppressMessage("Critical Code Smell", "S3776:Cognitive Complexity of methods should not be too high", Justification = "FENVAVEL-83319")]
        internal void StartRestoreToDevice(bool bForce, bool bActivateBootApps, IBackupAndRestoreInformation info, IProgressCallback callback, out string stActivatedApps)
		{
			// Validates the description and device, checks that every listed file is in the
			// archive, and may refuse while applications run. It then resets the device when boot
			// applications are present. Each file is extracted to the session's temp directory and
			// uploaded, and finally boot applications and retains are activated.
			Debug.WriteLine("START RESTORE");

			bool bResetOriginRequired = false;
			object key = new object();

			if (info == null || info.DeviceIdentification == null)
				throw new BackupAndRestoreException(Strings.BackupAndRestore_InvalidDeviceIdent);

            // info.FileName must name an existing archive; ExtractMetaInfoFromBackupFile sets it
            // when a backup is loaded.
            if (!AuthFile.Exists(info.FileName))
                throw new BackupAndRestoreException(Strings.BackupAndRestore_NoBackupsFound);

			if (info.FileEntries == null || info.FileEntries.Count == 0)
				throw new BackupAndRestoreException(Strings.BackupAndRestore_NoFilesToBackup);

			long sizeOfBiggestFile = 0;
			try
			{
				_online.SharedConnect(key);

				// The runtime version is checked on the connected device before anything on it is
				// changed.
				if (BRHelper.GetTargetRuntimeVersion(_online) < BRHelper.MINIMUM_REQUIRED_VERSION)
					throw new BackupAndRestoreException(Strings.BackupAndRestore_NotSupported);

				// Simple backups skip the capability query. Every other mode requires the device
				// to report something other than NotSupported.
				if (info.Mode != BackupAndRestoreMode.SimpleBackup && ReadBackupCapabilities() == BackupAndRestoreMode.NotSupported)
					throw new BackupAndRestoreException(Strings.BackupAndRestore_NotSupported);

				using (AuthFileStream fs = AuthFile.OpenRead(info.FileName))
				{
					ZipFile zip = new ZipFile(fs);

					foreach (IBackupFileEntry entry in info.FileEntries)
					{
						// First pass: each listed entry must exist in the archive, tried with its
						// stored path and then with backslashes, so a missing file aborts before
						// the device is changed.
						ZipEntry zipEntry = zip.GetEntry(entry.Path);
						if (zipEntry == null)
							zipEntry = zip.GetEntry(entry.Path.Replace("/", "\\"));

						if (zipEntry == null)
							throw new BackupAndRestoreException(Strings.BackupAndRestore_IncosistentBackupFile);

						sizeOfBiggestFile = Math.Max(zipEntry.Size, sizeOfBiggestFile);

						// Becomes true as soon as any entry carries StopApplication (for example
						// one read as MANDATORY|STOP), and later entries cannot clear it.
						bResetOriginRequired = bResetOriginRequired || ((entry.Flags & BackupAndRestoreFlags.StopApplication) == BackupAndRestoreFlags.StopApplication);
					}

					if (callback != null)
						callback.Abortable = true;

                    // The restore is refused only when all of these hold: a StopApplication entry
                    // exists, bForce is false, the mode is not simple, and BRHelper reports
                    // running applications. The message then lists each application as "name
                    // (state)".
                    if (bResetOriginRequired &&
                        !bForce &&
                        info.Mode != BackupAndRestoreMode.SimpleBackup && 
                        BRHelper.CheckIfAnyAppIsRunning(_online, out IList<string> appNames, out IList<string> appState))
					{
                        string message = Strings.BackupAndRestore_RestoreAborted_WrongAppState;
                        message += System.Environment.NewLine;

                        // appNames and appState are read as parallel lists, indexed together.
                        for (int i = 0; i < appNames.Count; i++)
                            message += System.Environment.NewLine + appNames[i] + " (" + appState[i] + ")";

                        message += System.Environment.NewLine + System.Environment.NewLine + Strings.BackupAndRestore_PleaseStopApplications;
						throw new BackupAndRestoreException(message);
					}

					// One 16 KB buffer is reused for every extracted file.
					byte[] buffer = new byte[16384];
					IList<string> stValidBootApplications = BRHelper.GetValidBootApplications(info);

					// The device is reset only when there are boot applications to restore. An
					// IOnlineDevice20 gets a reset that allows factory settings, notifies
					// applications to stop and keeps retains; other devices get the parameterless
					// reset.
					if (stValidBootApplications != null && stValidBootApplications.Count > 0)
					{
						IOnlineDevice20 online20 = _online as IOnlineDevice20;
						if (online20 != null)
							online20.ResetOrigin(ResetOriginConfigurations.AllowResetToFactorySettings | ResetOriginConfigurations.NotifyApplicationsToStop | ResetOriginConfigurations.DoNotClearRetains);
						else
							_online.ResetOrigin();
					}

					foreach (IBackupFileEntry entry in info.FileEntries)
					{
						// Second pass: the lookup succeeds here because the first pass already
						// threw for any missing entry.
						ZipEntry zipEntry = zip.GetEntry(entry.Path);
						if (zipEntry == null)
							zipEntry = zip.GetEntry(entry.Path.Replace("/", "\\"));

						Stream istream = zip.GetInputStream(zipEntry);

						// Both paths are made absolute so the prefix test below compares like with
						// like.
						string stTempDirectory = Path.GetFullPath(BRHelper.GetTempDirectory(_stSessionGuid));
						string stTempFile = Path.GetFullPath(Path.Combine(stTempDirectory, entry.Path.Replace("/", "\\")));

                        // Entries whose resolved path lies outside the session directory, such as
                        // "../x" resolving above it, are skipped and not uploaded. The appended
                        // separator stops a sibling such as <temp>2 from matching <temp>.
                        if (!stTempFile.StartsWith(stTempDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
							continue;

                        if (!Directory.Exists(Path.GetDirectoryName(stTempFile)))
                            Directory.CreateDirectory(Path.GetDirectoryName(stTempFile));

						using (AuthFileStream outstream = AuthFile.Open(stTempFile, FileMode.Create))
						{
							int nLen = 0;

							if (callback != null)
								callback.NextTask(Strings.BackupAndRestore_RestoreInProgress + ": " + zipEntry.Name, (int)zipEntry.Size, " bytes");

							// Copies in 16 KB chunks until the stream ends or the user aborts,
							// reporting each chunk's byte count as progress.
							while (true)
							{
								nLen = istream.Read(buffer, 0, 16384);

								if (nLen == 0)
									break;

								if (callback != null)
								{
									if (callback.Aborting)
										break;

									callback.TaskProgress(Strings.BackupAndRestore_UnzippingFile, nLen);
								}

								outstream.Write(buffer, 0, nLen);
							}

							istream.Close();

							// Forces the temp file to exactly the entry's uncompressed size,
							// truncating or zero-extending it.
							outstream.SetLength(zipEntry.Size);
							outstream.Flush();
							outstream.Close();
						}

						// An abort during copying becomes CancelledByUserException before the
						// partial file is uploaded.
						if (callback != null && callback.Aborting)
							throw new CancelledByUserException();

						// Each file is uploaded right after extraction, so an error midway leaves
						// the earlier files already on the device.
						BRHelper.ExecuteFileTransferToDevice(_online, stTempFile, entry.Path, callback);
					}

	                // Runs only after every upload and fills stActivatedApps with the names of the
	                // boot applications it activated.
	                BRHelper.ActivateBootApplicationsAndRetains(_online, stValidBootApplications, bActivateBootApps, out stActivatedApps);
				}
            }
            finally
            {
                try { if (_online.IsConnected) _online.SharedDisconnect(key); } catch { }
            }
        }
        

		/// <summary>
		/// Ends the creation of a backup file.
		/// </summary>
		/// <param name="bError">Indicates if there was an error before.</param>
		internal void EndRestoreToDevice(bool bError)
		{
			Debug.WriteLine("END RESTORE");
		}

		/// <summary>
		/// Reads all backup files information of the device.
		/// </summary>
		/// <returns>The backup file info object.</returns>
		internal IBackupAndRestoreInformation ReadBackupInformationFromDevice()
		{
			// Connects, checks the runtime version and detects the mode. In simple mode the list
			// comes from walking the "$PlcLogic$" tree; in the service modes it comes from the
			// paged backup-info service. In NotSupported mode the object is returned with that
			// mode and no entries.
			Debug.WriteLine("READ BACKUP INFO FROM DEVICE");

			object key = new object();

			BackupAndRestoreInformation info = new BackupAndRestoreInformation();

			try
			{
				_online.SharedConnect(key);

				if (BRHelper.GetTargetRuntimeVersion(_online) < BRHelper.MINIMUM_REQUIRED_VERSION)
					throw new BackupAndRestoreException(Strings.BackupAndRestore_NotSupported);

				info.Mode = ReadBackupCapabilities();

				if (info.Mode == BackupAndRestoreMode.SimpleBackup)
				{
					// Any failure while reading the target identity is ignored and then reported
					// by the null check below as an invalid identity.
					try { info.DeviceIdentification = _online.GetTargetIdent(out string ignore, out string igore, out string ignore4); }
					catch { }

					if (info.DeviceIdentification == null)
						throw new BackupAndRestoreException(Strings.BackupAndRestore_InvalidDeviceIdent);

                    // Retains are saved before the directory listing is read.
                    BRHelper.SaveRetains(_online, RetainState.BeforeGetDirInfo);

                    IDirectoryFunctionService dfs = _online.CreateDirFunctionService();

                    ReadSimpleBackupDetailsRecursively(dfs, info, "$PlcLogic$");
				}
				else if (info.Mode != BackupAndRestoreMode.NotSupported)
				{
					// Here the identification comes from the version tag of the service reply, and
					// a reply without one ends in the exception below.
					ReadBackupDetails(info);

					if (info.DeviceIdentification == null)
						throw new BackupAndRestoreException(Strings.BackupAndRestore_InvalidDeviceIdent);
				}
			}
			finally
			{
				try { if (_online.IsConnected) _online.SharedDisconnect(key); } catch { }
			}

			return info;
		}

        /// <summary>
		/// Gets the <see cref="IBackupAndRestoreInformation"/> from the device's backup file
		/// </summary>
        /// <param name="callback">The optional callback to upadte a progress container.</param>
		/// <returns><see cref="BackupAndRestoreInformation"/> loaded from the backup file.</returns>
		internal IBackupAndRestoreInformation LoadBackupFileFromDevice(IProgressCallback callback)
		{
			Debug.WriteLine("READ BACKUP FILE FROM DEVICE");

			object key = new object();

			IBackupAndRestoreInformation info = null;

			try
			{
				_online.SharedConnect(key);

				string stTargetRemoteFile = SelectBackupFileToLoadFromDevice();

				if (callback != null)
					callback.Abortable = true;

				if (stTargetRemoteFile != String.Empty)
				{
					_stSessionGuid = Guid.NewGuid().ToString().Substring(0, 8);
					string stLocalZipFile = Path.Combine(BRHelper.GetTempDirectory(_stSessionGuid), stTargetRemoteFile);

					if (BRHelper.ExecuteFileTransferFromDevice(_online, stLocalZipFile, "$TBF$/" + stTargetRemoteFile, callback))
						info = ExtractMetaInfoFromBackupFile(stLocalZipFile);
					else
						throw new BackupAndRestoreException(Strings.BackupAndRestore_NoInformation);
				}
			}
			finally
			{
				try { if (_online.IsConnected) _online.SharedDisconnect(key); } catch { }
			}

			return info;
		}

        ///<summary>
        ///Shows BackupAndRestoreSelectionDialog if  _bRunNoUI == false
		/// </summary>
        [SuppressMessage("Critical Code Smell", "S3776:Cognitive Complexity of methods should not be too high", Justification = "FENVAVEL-83319")]
        private string SelectBackupFileToLoadFromDevice()
        {
            // Lists the device's "$TBF$" directory; a null or empty listing means there is nothing
            // to load.
            IDirInfo[] infos = BRHelper.GetDirectoryInfos(_online.CreateDirFunctionService(), "$TBF$");
            if (infos == null || infos.Length == 0)
                throw new BackupAndRestoreException(Strings.BackupAndRestore_NoBackupsFound);

            IList<IDirInfo> backups = new LList<IDirInfo>();

            // Keeps entries with flag 0, the value the directory walk treats as a file, whose
            // names end in ".tbf". The match is case-sensitive, so "X.TBF" is ignored.
            foreach (IDirInfo info in infos)
                if (info.Flag == 0 && info.Name.EndsWith(".tbf"))
                    backups.Add(info);

            if (backups.Count == 0)
                throw new BackupAndRestoreException(Strings.BackupAndRestore_NoBackupsFound);


            // In no-UI mode the first listed backup is used without asking.
            string stSelectedRemoteFile = backups[0].Name;
            if (backups.Count > 0 && !_bRunNoUI)
            {
                using (BackupAndRestoreSelectionDialog dlg = new BackupAndRestoreSelectionDialog(backups))
                {
                    // Cancelling the dialog throws OperationCanceledException. OK without a usable
                    // selection throws an invalid-name error.
                    if (dlg.ShowDialog(APEnvironment.FrameForm) == DialogResult.OK)
                    {
                        if (dlg.SelectedDirInfo != null && !String.IsNullOrEmpty(dlg.SelectedDirInfo.Name))
                            stSelectedRemoteFile = dlg.SelectedDirInfo.Name;
                        else
                            throw new BackupAndRestoreException(Strings.InvalidFileName);
                    }
                    else
                        throw new OperationCanceledException();
                }
            }

            return stSelectedRemoteFile; 
        }

        /// <summary>
		/// Gets the <see cref="IBackupAndRestoreInformation"/> from the local backup file.
		/// </summary>
		/// <returns><see cref="IBackupAndRestoreInformation"/> loaded from the backup file.</returns>
		internal IBackupAndRestoreInformation LoadBackupFileFromDisc()
		{
			Debug.WriteLine("READ BACKUP FILE FROM DISC");

			IBackupAndRestoreInformation info = null;

			// Shows a file dialog filtered to .tbf files. Cancelling, or picking a file that no
			// longer exists, returns null instead of throwing.
			OpenFileDialog dialog = new OpenFileDialog();

			dialog.Filter = "Backup Files|*.tbf|All files|*.*";
			dialog.DefaultExt = ".tbf";

			if (dialog.ShowDialog(APEnvironment.FrameForm) == DialogResult.OK && AuthFile.Exists(dialog.FileName))
			{
				// A new session id is taken only once a file is chosen, so the meta.info copy
				// lands in a fresh directory.
				_stSessionGuid = Guid.NewGuid().ToString().Substring(0, 8);
				info = ExtractMetaInfoFromBackupFile(dialog.FileName);
			}

			return info;
		}

        /// <summary>
		/// Gets the <see cref="IBackupAndRestoreInformation"/> from a backup file.
		/// </summary>
		/// <returns><see cref="BackupAndRestoreInformation"/> loaded from the backup file.</returns>
		private IBackupAndRestoreInformation ExtractMetaInfoFromBackupFile(string stZipFileAndPath)
		{
			// Copies the meta.info entry into the session's temp directory and parses it together
			// with the open archive for entry sizes. It then records the archive path in FileName
			// for a later restore.
			IBackupAndRestoreInformation info = null;
			try
			{
				using (AuthFileStream fs = AuthFile.OpenRead(stZipFileAndPath))
				{
					ZipFile zip = new ZipFile(fs);

					ZipEntry metaInfoEntry = zip.GetEntry("meta.info");
					Stream istream = zip.GetInputStream(metaInfoEntry);

					string stTempFile = Path.Combine(BRHelper.GetTempDirectory(_stSessionGuid), "meta.info");

					using (AuthFileStream outstream = AuthFile.Open(stTempFile, FileMode.Create))
					{
						istream.CopyTo(outstream, 4096);

						istream.Close();

						outstream.Flush();
						outstream.Close();
					}

					fs.Close();

					// LoadMetaInfoFile receives the zip object so it can read each entry's size
					// from the archive.
					info = LoadMetaInfoFile(stTempFile, zip);

					info.FileName = stZipFileAndPath;
				}
			}
			catch
			{
				// Every failure, including the more specific inconsistent-meta-info error from
				// LoadMetaInfoFile, is replaced by a generic invalid-file error without the inner
				// message.
				throw new BackupAndRestoreException(Strings.FileNotValid);
			}

			return info;
		}


        /// <summary>
		/// Reads the backup file infos recursively from the device.
		/// </summary>
		/// <param name="info">The <see cref="IBackupAndRestoreInformation"/> to store the information.</param>
        private void ReadBackupDetails(IBackupAndRestoreInformation info)
        {
            // Drives the paged service. The first request starts a search, and each later one
            // continues with the handle from the previous reply; the loop stops when a reply
            // yields handle 0.
            bool bStart = true;
            int nHandle = 0;

            do
            {
                nHandle = ReadBackupDetailsRecursively(info, bStart, nHandle);
                bStart = false;

            } while (nHandle != 0);
        }

        /// <summary>
		/// Reads the backup file infos recursively from the device.
		/// </summary>
		/// <param name="info">The <see cref="IBackupAndRestoreInformation"/> to store the information.</param>
		/// <param name="bStart">Indicates whether the reading of the information should start.</param>
		/// <param name="nHandle">The search handle to use.</param>
		/// <returns>A new search handle if there is more information to read, otherwise 0.</returns>"
        [SuppressMessage("Critical Code Smell", "S3776:Cognitive Complexity of methods should not be too high", Justification = "FENVAVEL-83319")]
        private int ReadBackupDetailsRecursively(IBackupAndRestoreInformation info, bool bStart, int nHandle)
        {
            // Builds one request: command value 1 starts a search, and value 2 continues it and
            // adds the search handle as a second tag.
            ITaggedServiceWriter service = _online.CreateService(TG_BACKUPANDRESTORE, CMD_READ_BACKUPFILE_INFO);
            IDataNodeWriter dataNode = service.AddDataTag(TAG_COMMAND, ContentAlignment.Align40);

            if (bStart)
                dataNode.Write((uint)1);
            else
            {
                dataNode.Write((uint)2);

                dataNode = service.AddDataTag(TAG_SEARCHHANDLE, ContentAlignment.Align40);
                dataNode.Write(nHandle);
            }

            IServiceReader reader = _online.ExecuteService(service);

            // handle response
            if ((reader.Header.CommandGroup == TG_BACKUPANDRESTORE_REPLY && reader.Header.Command == REP_READ_BACKUPFILE_INFO))
            {
                foreach (IServiceTagReader tagReader in reader)
                {
                    // Error codes are read but not acted on.
                    if (tagReader.TagId == TAG_ERRORINFO)
                    {
                        IServiceTagEnumerator e = tagReader.GetEnumerator();
                        while (e.MoveNext())
                        {
                            if (e.Current.TagId == TAG_ERRORCODE)
                            {
                                // Errorcode
                                e.Current.ReadUInt();
                            }
                        }
                    }
                    else if (tagReader.TagId == TAG_FILE_COMMAND)
                    {
                        IServiceTagEnumerator e = tagReader.GetEnumerator();
                        while (e.MoveNext())
                        {
                            if (e.Current.TagId == TAG_ERRORCODE)
                            {
                                // Errorcode
                                e.Current.ReadUInt();
                            }
                            else if (e.Current.TagId == TAG_VERSION)
                            {
                                // The version tag carries three unsigned values in this order,
                                // which become the device identification; a later version tag
                                // overwrites an earlier one.
                                uint nPLCType = e.Current.ReadUInt();
                                uint nMachineType = e.Current.ReadUInt();
                                uint nVersion = e.Current.ReadUInt();

                                info.DeviceIdentification = BRHelper.CreateDeviceIdentification(nPLCType, nMachineType, nVersion);
                            }
                            else if (e.Current.TagId == TAG_FILENAME)
                            {
                                // Each file record is size, flags, a value that is read and
                                // skipped, then an ASCII path. Records with an empty path are
                                // dropped.
                                BackupFileEntry entry = new BackupFileEntry();
                                entry.FileSize = e.Current.ReadUInt();
                                entry.Flags = (BackupAndRestoreFlags)e.Current.ReadUInt();
                                e.Current.ReadUInt();
                                entry.Path = e.Current.ReadString(Encoding.ASCII);

                                if (!String.IsNullOrEmpty(entry.Path))
                                    info.FileEntries.Add(entry);
                            }
                        }
                    }
                    else if (tagReader.TagId == TAG_COMPONENT_INFO1 || tagReader.TagId == TAG_COMPONENT_INFO2)
                    {
                        // Component info tags list files in the same record layout; their version
                        // strings are read and discarded.
                        IServiceTagEnumerator e = tagReader.GetEnumerator();
                        while (e.MoveNext())
                        {
                            if (e.Current.TagId == TAG_ERRORCODE)
                            {
                                // Errorcode
                                e.Current.ReadUInt();
                            }
                            else if (e.Current.TagId == TAG_FILE_VERSION)
                            {
                                // Version
                                e.Current.ReadString(Encoding.ASCII);
                            }
                            else if (e.Current.TagId == TAG_FILENAME)
                            {
                                BackupFileEntry entry = new BackupFileEntry();
                                entry.FileSize = e.Current.ReadUInt();
                                entry.Flags = (BackupAndRestoreFlags)e.Current.ReadUInt();
                                e.Current.ReadUInt();
                                entry.Path = e.Current.ReadString(Encoding.ASCII);

                                if (!String.IsNullOrEmpty(entry.Path))
                                    info.FileEntries.Add(entry);
                            }
                        }
                    }
                    else if (tagReader.TagId == TAG_SEARCHHANDLE)
                    {
                        // A search handle means more records follow and another request is needed.
                        nHandle = tagReader.ReadInt();
                    }
                    else if (tagReader.TagId == TAG_END_OF_MESSAGE)
                    {
                        // End of message forces handle 0, which stops ReadBackupDetails even if a
                        // handle was read earlier in this reply.
                        nHandle = 0;
                        break;
                    }
                }
            }

            return nHandle;
        }


        /// <summary>
		/// Reads the backup file infos recursively from the device using file system access.
		/// </summary>
		/// <param name="info">The <see cref="IBackupAndRestoreInformation"/> to store the information.</param>
		/// <param name="stPath">The path to get the file information from.</param>
        [SuppressMessage("Critical Code Smell", "S3776:Cognitive Complexity of methods should not be too high", Justification = "FENVAVEL-83319")]
		private void ReadSimpleBackupDetailsRecursively(IDirectoryFunctionService dfs, IBackupAndRestoreInformation info, string stPath)
        {
            // Walks the directory tree depth-first from stPath. Every file becomes an entry with
            // the file-system component label and no flags.
            IDirInfo[] infos = BRHelper.GetDirectoryInfos(dfs, stPath);

            // The culture's decimal separator is stripped, along with dots, when the size has to
            // be parsed from text.
            string stSeparator = ComponentManager.Singleton.EffectiveCulture.NumberFormat.NumberDecimalSeparator;
            if (infos != null)
            {
                foreach (IDirInfo entry in infos)
                {
                    // Flag 2 marks a directory. The "." and ".." entries are skipped so the walk
                    // does not revisit the same or the parent directory.
                    if (entry.Flag == 2 && entry.Name != "." && entry.Name != "..")
                    {
                        // A directory is not descended into when it exposes IDirInfo2 and carries
                        // the BackupDirectory flag.
                        if (!(entry is IDirInfo2 dirInfo2 && (uint)(dirInfo2.AdditionalDirInfoFlags & AdditonalDirInfoFlags.BackupDirectory) > 0))
                            ReadSimpleBackupDetailsRecursively(dfs, info, stPath + "/" + entry.Name);
                    }
                    else if (entry.Flag == 0)
                    {
                        long size = 0;

                        // IDirInfo3 supplies the size as a number; otherwise it is parsed from the
                        // size text.
                        if (entry is IDirInfo3 dirInfo3)
                        {
                            size = dirInfo3.Size;
                        }
                        else
                        {
                            // For text like "1 KB (1.234 bytes)" the part after "(" up to the
                            // space gives "1.234", and removing dots and the separator leaves
                            // "1234". Text like "512 bytes" gives "512". Anything that does not
                            // parse as a long throws with the file name.
                            string sizeStr = entry.GetFileSize();
                            if (sizeStr.Contains("("))
                            {
                                sizeStr = sizeStr.Substring(sizeStr.IndexOf("(") + 1);
                                if (sizeStr.Contains(" "))
                                {
                                    sizeStr = sizeStr.Substring(0, sizeStr.IndexOf(" "));
                                    sizeStr = sizeStr.Replace(".", "");
                                    sizeStr = sizeStr.Replace(stSeparator, "");
                                }
                            }
                            else if (sizeStr.Contains(" "))
                                sizeStr = sizeStr.Substring(0, sizeStr.IndexOf(" "));

                            if (!long.TryParse(sizeStr, out size))
                                throw new InvalidOperationException(Strings.FileSizeError + " (" + entry.Name + ")");
                        }

                        // Paths keep forward slashes, the device form later passed to the file
                        // transfers.
                        string path = stPath + "/" + entry.Name;

                        BackupAndRestoreFlags flags = BackupAndRestoreFlags.None;

                        BackupFileEntry entryInstance = new BackupFileEntry(Strings.BackupAndRestore_FileSystem, path, size, flags);
                        info.FileEntries.Add(entryInstance);
                    }
                }
            }
        }


        /// <summary>
		/// Reads the backup file cabilities from the device.
		/// </summary>
		/// <returns>The determined <see cref="BackupAndRestoreMode"/> mode.</returns>
        [SuppressMessage("Critical Code Smell", "S3776:Cognitive Complexity of methods should not be too high", Justification = "FENVAVEL-83319")]
        private BackupAndRestoreMode ReadBackupCapabilities()
        {
            // Simple mode is chosen only when the "$PlcLogic$" listing is non-null and the config
            // value SysFile/PlcLogicPrefix equals "1". Any exception during these checks leaves
            // NotSupported.
            uint nCapFlags = 0;
            BackupAndRestoreMode mode = BackupAndRestoreMode.NotSupported;

            try
            {
                if (BRHelper.GetDirectoryInfos(_online.CreateDirFunctionService(), "$PlcLogic$") != null)
                {
                    if (GatewayConfig.ConfigHandler.ReadConfigString(_online, "SysFile", "PlcLogicPrefix") == "1")
                        mode = BackupAndRestoreMode.SimpleBackup;
                }
                else
                    mode = BackupAndRestoreMode.NotSupported;
            }
            catch
            {
            }

            // The capability service is queried only after simple mode was detected. Flag values
            // 1, 2 and 3 change the mode to AppOnly, FwOnly and AppAndFw; any other value keeps
            // SimpleBackup.
            if (mode == BackupAndRestoreMode.SimpleBackup)
            {
                ITaggedServiceWriter service = _online.CreateService(TG_BACKUPANDRESTORE, CMD_READ_MODE_CAPABILITIES);
                IServiceReader reader = _online.ExecuteService(service);

                // handle response
                if ((reader.Header.CommandGroup == TG_BACKUPANDRESTORE_REPLY && reader.Header.Command == REP_READ_MODE_CAPABILITIES))
                {
                    foreach (IServiceTagReader tagReader in reader)
                    {
                        if (tagReader.TagId == TAG_FLAGS)
                        {
                            nCapFlags = tagReader.ReadUInt();

                            if (nCapFlags == CAP_APP)
                                mode = BackupAndRestoreMode.AppOnly;
                            else if (nCapFlags == CAP_FW)
                                mode = BackupAndRestoreMode.FwOnly;
                            else if (nCapFlags == CAP_APP_AND_FW)
                                mode = BackupAndRestoreMode.AppAndFw;
                        }
                    }
                }
            }

            return mode;
        }

        /// <summary>
		/// Loads a meta info file and stores all its contents in a <see cref="IBackupAndRestoreInformation"/> object.
		/// </summary>
		/// <param name="stMetaInfoFilePath">The path to the mte info file to load.</param>
        /// <param name="zip">The connected ZipFile to the meta.info file</param>
		/// <returns>The <see cref="IBackupAndRestoreInformation"/> object with the loaded data.</returns>
        [SuppressMessage("Critical Code Smell", "S3776:Cognitive Complexity of methods should not be too high", Justification = "FENVAVEL-83319")]
        private IBackupAndRestoreInformation LoadMetaInfoFile(string stMetaInfoFilePath, ZipFile zip)
		{
			// Parses the format SaveMetaInfoFile writes: four fixed header lines, then bracketed
			// component headers and entry lines of pipe-separated flags ending in a path. After an
			// optional {COMMENT} marker, every line belongs to the comment.
			IBackupAndRestoreInformation info = new BackupAndRestoreInformation();

			try
			{
				// A file with fewer than four lines throws IndexOutOfRangeException below,
				// reported through the catch as an inconsistent meta info file.
				string[] lines = AuthFile.ReadAllLines(stMetaInfoFilePath, Encoding.UTF8);

				// device properties
				string stPLCType = lines[0].Replace(" ", "").Replace("DEVICE_TYPE=", "");
				// Spaces are removed before the key prefix, so "DEVICE_ID = X" yields "X".
				string stMachineType = lines[1].Replace(" ", "").Replace("DEVICE_ID=", "");
				string stVersion = lines[2].Replace(" ", "").Replace("DEVICE_VERSION=", "");

				info.DeviceIdentification = BRHelper.CreateDeviceIdentification(stPLCType, stMachineType, stVersion);

                // Example: "BACKUP_MODE = app|fw" becomes "APP|FW", which contains both keywords
                // and selects AppAndFw.
                string stMode = lines[3].Replace(" ", "").Replace("BACKUP_MODE=", "").ToUpperInvariant();

                bool bIncludesApp = stMode.Contains("APP");
                bool bIncludesFW = stMode.Contains("FW");

				// SIMPLE takes precedence; a value with none of the keywords leaves Mode as the
				// new object had it.
				if (stMode.Contains("SIMPLE"))
					info.Mode = BackupAndRestoreMode.SimpleBackup;
				else if (bIncludesApp && bIncludesFW)
					info.Mode = BackupAndRestoreMode.AppAndFw;
				else if (bIncludesFW)
					info.Mode = BackupAndRestoreMode.FwOnly;
                else if (bIncludesApp)
					info.Mode = BackupAndRestoreMode.AppOnly;

				bool bReadComment = false;
				string stComponent = string.Empty;

				// Entries start after the four header lines; the loop tracks the current component
				// and whether the comment section has begun.
				for (int n = 4; n < lines.Length; n++)
				{
					string stEntry = lines[n].Trim();
					if (stEntry.ToUpperInvariant() == "{COMMENT}")
						bReadComment = true;
					else if (!bReadComment && stEntry.StartsWith("[") && stEntry.EndsWith("]"))
					{
						// Sets the component for the entries that follow, e.g. "[Firmware]" gives
						// "Firmware". Bracketed lines after {COMMENT} count as comment text.
						stComponent = stEntry.Substring(1, stEntry.Length - 2);
					}
					else if (bReadComment)
					{
						// Comment lines are trimmed and rejoined with newlines, except after the
						// file's last line, so a multi-line comment saved as one entry reads back
						// with its line breaks.
						info.Comment += stEntry;

						if (n < lines.Length - 1)
							info.Comment += Environment.NewLine;
					}
					else if (!String.IsNullOrEmpty(stEntry))
					{
						BackupAndRestoreFlags flags = BackupAndRestoreFlags.None;

						// "MANDATORY|STOP|App/a.app" sets ApplyFilesMandatory and StopApplication
						// with path "App/a.app". "OPTIONAL" and unknown tokens add no flag, and a
						// line without a pipe is a bare path.
						string[] stAllItems = stEntry.Split('|');
						if (stAllItems.Length == 1)
						{
							stEntry = stAllItems[0].Trim();
						}
						else if (stAllItems.Length > 1)
						{
							for (int p = 0; p < (stAllItems.Length - 1); p++)
							{
								if (stAllItems[p].Trim().ToUpperInvariant() == "MANDATORY")
									flags |= BackupAndRestoreFlags.ApplyFilesMandatory;
								else if (stAllItems[p].Trim().ToUpperInvariant() == "STOP")
									flags |= BackupAndRestoreFlags.StopApplication;
							}

							stEntry = stAllItems[stAllItems.Length - 1].Trim();
						}

						// The size comes from the archive entry, tried with both separators. A
						// missing entry throws inside the try and is reported as an inconsistent
						// meta info file.
						ZipEntry zipEntry = zip.GetEntry(stEntry);
						if (zipEntry == null)
							zipEntry = zip.GetEntry(stEntry.Replace("/", "\\"));

						// The double cast keeps only the low 32 bits of the entry size.
						info.FileEntries.Add(new BackupFileEntry(stComponent, stEntry, (long)(uint)zipEntry.Size, flags));
					}
				}
			}
			catch (Exception e)
			{
				throw new BackupAndRestoreException(Strings.Error_BR_InconsistentMetaInfoFile + Environment.NewLine + e.Message);
			}

			return info;
		}

		/// <summary>
		///  Saves a meta info file.
		/// </summary>
		/// <param name="stMetaInfoFilePath">The path to the mete info file to save.</param>
		/// <param name="info">The <see cref="IBackupAndRestoreInformation"/> object to save.</param>
		private void SaveMetaInfoFile(string stMetaInfoFilePath, IBackupAndRestoreInformation info)
		{
			// Any exception is swallowed, for example a version string System.Version cannot
			// parse; nothing is written when it happens before the final write.
			try
			{
				IList<string> lines = new LList<string>();
				lines.Add("DEVICE_TYPE=" + info.DeviceIdentification.Type.ToString());
				lines.Add("DEVICE_ID=" + BRHelper.GetRawIDfromIDString(info.DeviceIdentification.Id.Replace(" ", "")));
				lines.Add("DEVICE_VERSION=" + BRHelper.GetRawStringFromVersion(new System.Version(info.DeviceIdentification.Version)));

				// Each mode is written as the keyword LoadMetaInfoFile looks for.
				if (info.Mode == BackupAndRestoreMode.SimpleBackup)
					lines.Add("BACKUP_MODE=SIMPLE");
				else if (info.Mode == BackupAndRestoreMode.AppAndFw)
					lines.Add("BACKUP_MODE=APP|FW");
				else if (info.Mode == BackupAndRestoreMode.AppOnly)
					lines.Add("BACKUP_MODE=APP");
				else if (info.Mode == BackupAndRestoreMode.FwOnly)
					lines.Add("BACKUP_MODE=FW");

				string stCurrentComponent = string.Empty;
				foreach (BackupFileEntry entry in info.FileEntries)
				{
					// A header is written whenever the component changes, so entries of one
					// component must be adjacent to share a single header.
					if (entry.Component != stCurrentComponent)
					{
						lines.Add("[" + entry.Component + "]");
						stCurrentComponent = entry.Component;
					}

					string stPathAndFlags = entry.Path;

					// Only these exact flag values get their keywords; None or any other
					// combination is written as OPTIONAL.
					if (entry.Flags == (BackupAndRestoreFlags.StopApplication | BackupAndRestoreFlags.ApplyFilesMandatory))
						stPathAndFlags = "MANDATORY|STOP|" + stPathAndFlags;
					else if (entry.Flags == BackupAndRestoreFlags.ApplyFilesMandatory)
						stPathAndFlags = "MANDATORY|" + stPathAndFlags;
					else if (entry.Flags == BackupAndRestoreFlags.StopApplication)
						stPathAndFlags = "STOP|" + stPathAndFlags;
					else
						stPathAndFlags = "OPTIONAL|" + stPathAndFlags;

					lines.Add(stPathAndFlags);
				}

				if (!String.IsNullOrEmpty(info.Comment))
				{
					// Everything after this marker is read back as comment text, so the comment
					// must be written last.
					lines.Add("{COMMENT}");
					lines.Add(info.Comment);
				}

				AuthFile.WriteAllLines(stMetaInfoFilePath, lines, System.Text.Encoding.UTF8);
			}
			catch
			{
			}
		}
		#endregion

		#region private

		/// <summary>
		/// Ensures that this method is called in the right UI mode (no dialog mode)
		/// </summary>
		private void CheckInvalidUIMode()
		{
			// Guards the NoUI entry points. They throw when Invoke was given bRunNoUI false, and
			// also before Invoke runs, since the field starts false.
			if (!_bRunNoUI)
				throw new InvalidOperationException("It's not allowed to call this method when the service is invoked with '_bRunNoUI = false'!");
		}

        #endregion

        #region private members

        /// <summary>
        /// Service group used for requests, and the group expected in reply headers; both commands
        /// below share it.
        /// </summary>
        private const long TG_BACKUPANDRESTORE = 0x20;
        private const long TG_BACKUPANDRESTORE_REPLY = 0xA0;

        /// <summary>
        /// Request and reply command numbers are checked in pairs against the reply header.
        /// </summary>
        private const ushort CMD_READ_MODE_CAPABILITIES = 1;
        private const ushort REP_READ_MODE_CAPABILITIES = 1;
        private const ushort CMD_READ_BACKUPFILE_INFO = 2;
        private const ushort REP_READ_BACKUPFILE_INFO = 2;

        /// <summary>
        /// Tag ids used in requests and replies. TAG_ERRORCODE and TAG_FLAGS share a value and are
        /// told apart by the reply they are read from.
        /// </summary>
        private const ushort TAG_COMMAND = 15;
        private const ushort TAG_ERRORCODE = 16;
        private const ushort TAG_FLAGS = 16;
        private const ushort TAG_VERSION = 20;
        private const ushort TAG_FILENAME = 21;
        private const ushort TAG_FILE_VERSION = 22;
        private const ushort TAG_SEARCHHANDLE = 23;
        private const ushort TAG_ERRORINFO = 142;
        private const ushort TAG_FILE_COMMAND = 145;
        private const ushort TAG_COMPONENT_INFO1 = 146;
        private const ushort TAG_COMPONENT_INFO2 = 147;
        private const ushort TAG_END_OF_MESSAGE = 65407;

        /// <summary>
        /// ReadBackupCapabilities compares these values for equality; it does not test them as
        /// separate bits.
        /// </summary>
        private const uint CAP_APP = 1;
        private const uint CAP_FW = 2;
        private const uint CAP_APP_AND_FW = 3;

        /// <summary>
        /// Eight-character session id that names the temporary staging directory; empty until
        /// Invoke sets it.
        /// </summary>
        private string _stSessionGuid = string.Empty;

		#endregion
	}
	#endregion
}
