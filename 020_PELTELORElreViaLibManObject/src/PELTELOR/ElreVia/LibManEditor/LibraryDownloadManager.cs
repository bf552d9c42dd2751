/*
 * Downloads a list of libraries from HTTPS or file URIs and installs each into the user-scope
 * managed library repository, reporting per-item state and progress through a progress callback.
 * Download walks the items in order and tries each item's download infos until one installs. Infos
 * of automatic type first fetch an index listing, plus a version list for version "*", to work out
 * the concrete file name and library type. DownloadFile starts an asynchronous WebClient transfer
 * and then polls, pumping UI messages, until the completion handler flags it done. The event
 * handlers talk to DownloadFile only through the shared private fields, which hold a single
 * transfer's state, so transfers run one after another and one Download call runs at a time.
 */
namespace PELTELOR.ElreVia.LibManEditor
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Net;
	using System.Net.Security;
	using System.Security.Cryptography.X509Certificates;
	using System.ComponentModel;
	using System.Threading;
	using System.Windows.Forms;
	using System.IO;
	using PELTELOR.ElreVia.Core;
	using PELTELOR.ElreVia.Core.Components;
	using PELTELOR.ElreVia.Utilities;
	using PELTELOR.ElreVia.LibManObject;

	[TypeGuid("{67DD8058-46FF-456E-A9EE-F80FDDA06C82}")]
	public class LibraryDownloadManager : ILibraryDownloadManager
	{
		#region Constants

		const string USER_AGENT_HEADER = "user-agent";
		const string USER_AGENT = "ELREVIA";

		/// <summary>
		/// Extensions without the dot, each mapped to a LibraryType. They are used both to classify
		/// a resolved file name and to name the temporary download file, and the comparisons
		/// against them are case-sensitive.
		/// </summary>
		const string COMPILED_LIBRARY_FILE_EXT = "compiled-library";
		const string COMPILED_LIBRARY_GE33_FILE_EXT = "compiled-library-ge33";
		const string SOURCE_LIBRARY_FILE_EXT = "library";
		const string COMPILED_LIBRARY_V3_FILE_EXT = "compiled-library-v3";

		#endregion

		#region Methods

		/// <summary>
		/// Blocks until every item has been processed. The loop moves each item through Started and
		/// Downloading to Installed, InstallationFailed, DownloadingFailed or Cancelled, and
		/// cb.Finish runs on every exit path.
		/// </summary>
		public void Download(ILibraryDownloadItem[] items, IProgressCallback cb)
		{
			// DownloadFile pumps UI messages while it waits, so a second call can arrive here
			// mid-download; it is refused because the shared fields track a single transfer.
			if (_bDownloadInProgress)
			{
				APEnvironment.MessageService.Error(PELTELOR.ElreVia.LibManObject.Strings.DownloadInProgress, "DownloadInProgress");
				return;
			}

			try
			{
				_bDownloadInProgress = true;
				// The static callback applies to the whole process while attached, so the finally
				// block detaches it even when an exception escapes.
				ServicePointManager.ServerCertificateValidationCallback += OnValidateRemoteCertificate;
				ServicePointManager.MaxServicePointIdleTime = 0;

				using (WebClient client = new WebClient())
				{
					client.DownloadProgressChanged += OnWebClientDownloadProgressChanged;
					client.DownloadFileCompleted += OnWebClientDownloadFileCompleted;
					client.Headers.Add(USER_AGENT_HEADER, USER_AGENT);

					// All items are marked Started before the first transfer, so the caller sees
					// the whole batch as queued.
					for (int i = 0; i < items.Length; i++)
						items[i].DownloadState = ELibraryDownloadState.Started;

					for (int i = 0; i < items.Length; i++)
					{
						// Once the callback is aborting, each remaining item is marked Cancelled
						// without any network access.
						if (cb.Aborting)
						{
							items[i].DownloadState = ELibraryDownloadState.Cancelled;
							continue;
						}

						string stFilePath = null; 
						try
						{
							// Each item is one task of weight 100 keyed by its index; the progress
							// deltas reported later add up toward that 100.
							cb.NextTask(i.ToString(), 100, string.Empty);
							items[i].DownloadState = ELibraryDownloadState.Downloading;

							// Download infos are tried in array order. A null entry or one without
							// a URL sets the error flag and is skipped.
							if (items[i].DownloadInfo.Length > 0)
							{
								foreach (ILibraryDownloadInfo downloadInfo in items[i].DownloadInfo)
								{
									if (cb.Aborting)
										break;

									if (downloadInfo == null || downloadInfo.DownloadUrl == null)
									{
										_bDownloadError = true;
										continue;
									}

									// These are reset for each info, so the checks after the loop
									// reflect the last info that was tried.
									_bDownloadError = false;
									_currentDownloadProgressPercentage = 0;
									_nLastDownloadProgressPercentageReported = 0;

									ILibraryDownloadInfo infoFile = null;
									string stFileName = null;

									if (downloadInfo.LibraryType == LibraryType.Auto)
									{
										Version newestVersion = null;

										Uri uri = new Uri(string.Format("{0}/{1}", downloadInfo.DownloadUrl.OriginalString, "index"));
										string stTempFilePath = Path.GetTempFileName();
										try
										{
											ILibraryDownloadItem queryItem = APEnvironment.CreateLibraryDownloadItem();
											queryItem.DownloadState = ELibraryDownloadState.Downloading;

											// Passing false keeps index downloads from advancing
											// the item's progress. The throwaway queryItem
											// receives the completion state, so the real item is
											// not marked Downloaded by an index file.
											if (DownloadFile(client, uri, stTempFilePath, ref queryItem, i.ToString(), cb, false))
											{
												if (items[i].Version == "*")
												{
													newestVersion = ReadNewestVersionFromFile(stTempFilePath);
													if (newestVersion != null)
													{
														uri = new Uri(string.Format("{0}/{1}/{2}", downloadInfo.DownloadUrl.OriginalString, newestVersion.ToString(), "index"));

														string stTempFilePathVersion = Path.GetTempFileName();
														try
														{
															queryItem.DownloadState = ELibraryDownloadState.Downloading;

															if (DownloadFile(client, uri, stTempFilePathVersion, ref queryItem, i.ToString(), cb, false))
															{
																stFileName = ReadLibraryFileNameFromFile(stTempFilePathVersion);
															}
														}
														finally
														{
															if (AuthFile.Exists(stTempFilePathVersion))
																AuthFile.Delete(stTempFilePathVersion);
														}
													}
												}
												else
												{
													stFileName = ReadLibraryFileNameFromFile(stTempFilePath);
												}
											}
										} 
										finally
										{
											if (AuthFile.Exists(stTempFilePath))
												AuthFile.Delete(stTempFilePath);
										}

										// If no version or file name could be read, stFileName is
										// null and the info counts as a download error.
										if (stFileName != null)
										{
											Uri uriFileName = new Uri(downloadInfo.DownloadUrl.AbsoluteUri.TrimEnd('\\', '/') + "/");

											if (newestVersion != null)
												uriFileName = new Uri(uriFileName, newestVersion.ToString() + "/");

											uriFileName = new Uri(uriFileName, stFileName);

											// An extension that matches none of the constants
											// leaves the type as Auto, and the file is then saved
											// with the compiled-library extension.
											string stFileExt = Path.GetExtension(stFileName);
											LibraryType libType = LibraryType.Auto;
											if (stFileExt == ("." + SOURCE_LIBRARY_FILE_EXT))
												libType = LibraryType.Source;
											else if (stFileExt == ("." + COMPILED_LIBRARY_FILE_EXT))
												libType = LibraryType.Binary;
											else if (stFileExt == ("." + COMPILED_LIBRARY_GE33_FILE_EXT))
												libType = LibraryType.Compiled33;
											else if (stFileExt == ("." + COMPILED_LIBRARY_V3_FILE_EXT))
												libType = LibraryType.BinaryV3;

											stFileName = Path.GetFileNameWithoutExtension(stFileName);
											infoFile = new LibraryDownloadInfo(uriFileName, libType);
										}
										else
										{
											_bDownloadError = true;
										}
									}
									else
									{
										// For a non-automatic info the item's title becomes the
										// file name and the info is downloaded as given.
										stFileName = items[i].Title;
										infoFile = downloadInfo;
									}

									if (infoFile != null)
									{
										// Example: a title of Util with type Binary gives
										// %TEMP%\Util.compiled-library. ChangeExtension replaces
										// anything after the last dot, so a title of My.Lib gives
										// My.compiled-library.
										stFilePath = Path.Combine(Path.GetTempPath(), stFileName);

										if (infoFile.LibraryType == LibraryType.Source)
											stFilePath = Path.ChangeExtension(stFilePath, SOURCE_LIBRARY_FILE_EXT);
										else if (infoFile.LibraryType == LibraryType.Binary)
											stFilePath = Path.ChangeExtension(stFilePath, COMPILED_LIBRARY_FILE_EXT);
										else if (infoFile.LibraryType == LibraryType.Compiled33)
											stFilePath = Path.ChangeExtension(stFilePath, COMPILED_LIBRARY_GE33_FILE_EXT);
										else if (infoFile.LibraryType == LibraryType.BinaryV3)
											stFilePath = Path.ChangeExtension(stFilePath, COMPILED_LIBRARY_V3_FILE_EXT);
										else
											stFilePath = Path.ChangeExtension(stFilePath, COMPILED_LIBRARY_FILE_EXT);

										if (AuthFile.Exists(stFilePath))
											AuthFile.Delete(stFilePath);

										// items[i] is passed by ref and as user state, so the
										// completion handler marks this item Downloaded on
										// success.
										if (DownloadFile(client, infoFile.DownloadUrl, stFilePath, ref items[i], i.ToString(), cb, true))
										{
											items[i].DownloadState = ELibraryDownloadState.Installing;

											IManagedLibrary libraryInstalled;
											IManagedLibraryRepository repository;
											if (InstallLibrary(stFilePath, out libraryInstalled, out repository))
											{
												items[i].Library = libraryInstalled;
												if (items[i] is LibraryDownloadItem)
												{
													LibraryDownloadItem libDownloadItem = items[i] as LibraryDownloadItem;
													libDownloadItem.Repository = repository;
												}
												items[i].DownloadState = ELibraryDownloadState.Installed;
												// break downloading other libraries, if this library could be installed successfully
												break;
											}
											else
											{
												// The error flag is not set here, so
												// InstallationFailed survives the checks after the
												// loop unless the callback is aborting.
												items[i].DownloadState = ELibraryDownloadState.InstallationFailed;
											}
										}
										else
										{
											_bDownloadError = true;
										}
									}

									if (items[i].DownloadState == ELibraryDownloadState.Installed)
									{
										// break downloading if we found a downloadable download info
										break;
									}
								}
							}

							// Aborting takes precedence over errors when setting the item's final
							// state.
							if (cb.Aborting)
							{
								items[i].DownloadState = ELibraryDownloadState.Cancelled;
							}
							else if (_bDownloadError)
							{
								items[i].DownloadState = ELibraryDownloadState.DownloadingFailed;
								// Forcing the progress to 100 and reporting the remainder
								// completes the task's 100 units. For example, if 40 were reported
								// so far, 60 more are reported here.
								_currentDownloadProgressPercentage = 100;
								int nDownloadProgress = _currentDownloadProgressPercentage;
								cb.TaskProgress(i.ToString(), nDownloadProgress - _nLastDownloadProgressPercentageReported);
								_nLastDownloadProgressPercentageReported = nDownloadProgress;
							}
						}
						catch (Exception)
						{
							items[i].DownloadState = ELibraryDownloadState.DownloadingFailed;
							_currentDownloadProgressPercentage = 100;
							int nDownloadProgress = _currentDownloadProgressPercentage;
							cb.TaskProgress(i.ToString(), nDownloadProgress - _nLastDownloadProgressPercentageReported);
							_nLastDownloadProgressPercentageReported = nDownloadProgress;
						}
						finally
						{
							// The downloaded library file is removed after every attempt, whether
							// installation succeeded or not.
							if (stFilePath != null && AuthFile.Exists(stFilePath))
								AuthFile.Delete(stFilePath);
						}
					}
				}
			}
			catch (Exception)
			{
				// Any exception outside the per-item handling marks every item DownloadingFailed,
				// including items already installed.
				for (int i = 0; i < items.Length; i++)
				{
					items[i].DownloadState = ELibraryDownloadState.DownloadingFailed;
				}
			}
			finally
			{
				ServicePointManager.ServerCertificateValidationCallback -= OnValidateRemoteCertificate;
				cb.Finish();
				_bDownloadInProgress = false;
			}
		}

		/// <summary>
		/// Returns true only when the completion handler has set the item to Downloaded. A rejected
		/// scheme, a thrown exception, an error, or a cancellation all return false.
		/// </summary>
		bool DownloadFile(
			WebClient client, 
			Uri downloadUrl, 
			string stPath, 
			ref ILibraryDownloadItem item, 
			string stItem, 
			IProgressCallback cb, 
			bool bReportDownloadProgress)
		{
			try
			{
				// Only file URIs and https are accepted. Any other scheme throws, the catch below
				// sets the error flag, and the method returns false.
				if (!downloadUrl.IsFile && downloadUrl.Scheme.ToLower() != "https")
					throw new Exception("Unsupported request: " + downloadUrl.ToString());

				_bDownloadError = false;
				_currentDownloadProgressPercentage = 0;
				_nLastDownloadProgressPercentageReported = 0;

				item.DownloadState = ELibraryDownloadState.Downloading;
				_bDownloadCompleted = false;
				client.DownloadFileAsync(downloadUrl, stPath, item);

				// The completion handler sets Downloaded only on success; on error it sets
				// _bDownloadError instead. The loop runs until the completion handler has run, so
				// the client is idle before the next download. Cancelling sets the state to
				// Cancelled and the loop exits once the cancelled request completes.
				while (!_bDownloadCompleted)
				{
					// Only the change since the last report is sent. For example, readings of 35,
					// 80 and 100 are reported as 35, 45 and 20.
					if (bReportDownloadProgress)
					{
						int nDownloadProgress = _currentDownloadProgressPercentage;
						cb.TaskProgress(stItem, nDownloadProgress - _nLastDownloadProgressPercentageReported);
						_nLastDownloadProgressPercentageReported = nDownloadProgress;
					}

					// CancelAsync is called again on each pass until the completion handler runs.
					if (cb.Aborting)
					{
						item.DownloadState = ELibraryDownloadState.Cancelled;
						client.CancelAsync();
					}

					// When Download runs on a UI thread, WebClient raises its events on that
					// thread, so this message pump is what lets the progress and completion
					// handlers run.
					Application.DoEvents();
					Thread.Sleep(100);
				}
			}
			catch
			{
				_bDownloadError = true;
			}

			// A final report picks up the 100 set by the completion handler after the last poll.
			if (bReportDownloadProgress)
			{
				int nDownloadProgress = _currentDownloadProgressPercentage;
				cb.TaskProgress(stItem, nDownloadProgress - _nLastDownloadProgressPercentageReported);
				_nLastDownloadProgressPercentageReported = nDownloadProgress;
			}

			if (item.DownloadState == ELibraryDownloadState.Downloaded)
			{
				// found downloadable
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Versions are compared numerically, so 1.10 beats 1.9. Lines that do not parse are
		/// ignored. A missing or unreadable file, or one with no valid version, yields null.
		/// </summary>
		Version ReadNewestVersionFromFile(string stPath)
		{
			Version newestVersion = null;

			if (stPath != null && AuthFile.Exists(stPath))
			{
				try
				{
					string[] lines = AuthFile.ReadAllLines(stPath, Encoding.UTF8);
					if (lines != null)
					{
						LList<string> nonEmptyLines = new LList<string>();
						nonEmptyLines.AddRange(lines);
						nonEmptyLines.RemoveAll(x => { return string.IsNullOrWhiteSpace(x); });

						foreach(string stVersion in nonEmptyLines)
						{
							Version version = null;
							if (Version.TryParse(stVersion, out version))
							{
								if (newestVersion == null)
								{
									newestVersion = version;
								}
								else if (newestVersion < version)
								{
									newestVersion = version;
								}
							}
						}
					}
				}
				catch
				{

				}
			}

			return newestVersion;
		}

		/// <summary>
		/// Returns the best file name listed, preferring v3 compiled, then ge33 compiled, then
		/// compiled, then source. A later line with the same extension replaces an earlier one, and
		/// a missing or unreadable file yields null.
		/// </summary>
		string ReadLibraryFileNameFromFile(string stPath)
		{
			string stSourceLibraryFileName = null;
			string stCompiledLibraryFileName = null;
			string stCompiledLibraryGE33FileName = null;
			string stCompiledLibraryV3FileName = null;

			if (stPath != null && AuthFile.Exists(stPath))
			{
				try
				{
					string[] lines = AuthFile.ReadAllLines(stPath, Encoding.UTF8);
					if (lines != null)
					{
						LList<string> nonEmptyLines = new LList<string>();
						nonEmptyLines.AddRange(lines);
						nonEmptyLines.RemoveAll(x => { return string.IsNullOrWhiteSpace(x); });

						foreach(string stLine in nonEmptyLines)
						{
							string stFileExt = Path.GetExtension(stLine);
							if (stFileExt == ("." + SOURCE_LIBRARY_FILE_EXT))
								stSourceLibraryFileName = stLine;
							else if (stFileExt == ("." + COMPILED_LIBRARY_FILE_EXT))
								stCompiledLibraryFileName = stLine;
							else if (stFileExt == ("." + COMPILED_LIBRARY_GE33_FILE_EXT))
								stCompiledLibraryGE33FileName = stLine;
							else if (stFileExt == ("." + COMPILED_LIBRARY_V3_FILE_EXT))
								stCompiledLibraryV3FileName = stLine;
						}
					}
				}
				catch
				{

				}
			}

			if (stCompiledLibraryV3FileName != null)
				return stCompiledLibraryV3FileName;

			if (stCompiledLibraryGE33FileName != null)
				return stCompiledLibraryGE33FileName;

			if (stCompiledLibraryFileName != null)
				return stCompiledLibraryFileName;

			if (stSourceLibraryFileName != null)
				return stSourceLibraryFileName;

			return null;
		}

		/// <summary>
		/// Returning false rejects the TLS connection, so the transfer completes with an error. The
		/// flag is also set directly here.
		/// </summary>
		bool OnValidateRemoteCertificate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors error)
		{
			if (error == SslPolicyErrors.None)
				return true;

			_bDownloadError = true;
			return false;
		}

		/// <summary>
		/// The handler only stores the percentage; the polling loop in DownloadFile reads it and
		/// reports the deltas.
		/// </summary>
		void OnWebClientDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			_currentDownloadProgressPercentage = e.ProgressPercentage;
		}

		/// <summary>
		/// On error the item state stays Downloading and the error flag is set; in every case the
		/// completed flag ends the wait loop in DownloadFile.
		/// </summary>
		void OnWebClientDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			ILibraryDownloadItem item = e.UserState as ILibraryDownloadItem;

			if (e.Error != null || e.Cancelled)
			{
				_bDownloadError = true;
				_bDownloadCompleted = true;
				return;
			}

			item.DownloadState = ELibraryDownloadState.Downloaded;
			_currentDownloadProgressPercentage = 100;
			_bDownloadCompleted = true;
		}

		/// <summary>
		/// Installs into the user-scope repository and reports success only when a library object
		/// comes back. An exception returns false, and repository may already be set by then.
		/// </summary>
		bool InstallLibrary(string stFilePath, out IManagedLibrary library, out IManagedLibraryRepository repository)
		{
			library = null;
			repository = null;
			try
			{
				repository = APEnvironment.ManagedLibraryMgr.GetRepository(EManagedLibraryScope.User);
				library = APEnvironment.ManagedLibraryMgr.InstallLibrary(repository, stFilePath, true);
				return library != null;
			}
			catch
			{
				return false;
			}
		}
		#endregion

		#region Private fields

		/// <summary>
		/// Indicates if a download is currently in progress.
		/// </summary>
		private bool _bDownloadInProgress = false;

		/// <summary>
		/// Specifies the current download progress percentage.
		/// </summary>
		private int _currentDownloadProgressPercentage = 0;

		/// <summary>
		/// Specifies the last download progress percentage reported.
		/// </summary>
		private int _nLastDownloadProgressPercentageReported = 0;

		/// <summary>
		/// Specifies if a download error occured.
		/// </summary>
		private bool _bDownloadError = false;

		/// <summary>
		/// Indicates if the current asynchronous download has raised its completion event.
		/// </summary>
		private bool _bDownloadCompleted = false;
		#endregion
	}
}
