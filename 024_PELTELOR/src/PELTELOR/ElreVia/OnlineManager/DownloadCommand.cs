/*
 * Builds and sends the tagged services that download a compiled application to a device or perform
 * an online change, and also writes boot projects or code streams to a file. Execute picks a
 * command value and prepares encryption and flags. One of two BuildService loops then walks a
 * fixed list of tasks, and each Add method writes tags until the frame is full and returns false.
 * The full frame is then sent through ExecuteService or written to the BinaryWriter, and a
 * continuation frame from PrepareDownload or PrepareBootproject takes over. Per-task progress
 * lives in a DownloadState object that survives across frames, while _usFlags and _nSequenceNumber
 * carry the continuation bit and numbering from frame to frame. Every device reply passes through
 * EvaluateReply, which sets Reply and collects unresolved references and mismatches for the Get
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Online.OnlineManager;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.TargetSettings;
using PELTELOR.ElreVia.ProjectInfoObject;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.CodeMeter;
using PELTELOR.ElreVia.OnlineCommands;

using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.LanguageModelUtilities;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// Provides the command to create a download stream and the mechanism to execute it.
	/// </summary>
	/// <remarks>Supported downloads:
	///		1. Code download to the device
	///		2. Source code download (with stream for persistence)
	///		3. Bootproject creation (to hex file)
	///		4. Bootproject creation (USB restore)
	///		5. OnlineChange
	/// </remarks>
	internal class DownloadCommand
	{
		#region Application Flags
		//--------------------------------------------------------------------
		/// <summary>
		/// List of all possible flags which can be stored in the flags field of an application.
		/// </summary>
		public enum ApplicationFlags
		{
			/// <summary>
			/// Defines that the application is a library. All linked external interfaces and variables should be accessible by
			/// all runtime system applications online changes are allowed too. If this flag is not used all applications 
			/// are separated in its runtime system application. The linking process will be done 
			/// in the identification of the programming system. variables cannot be linked between different runtime system applications.
			/// </summary>
			AF_SYSTEM_APPLICATION = 0x00010000,
			/// <summary>
			/// Defines that the application will be accessed byte wise from its I/O.
			/// </summary>
			AF_IOCONFIG_BYTE_ADDRESSING = 0x00020000,
			/// <summary>
			/// Defines that the application will be accessed bit, word, ... wise from its I/O.
			/// </summary>
			AF_IOCONFIG_BIT_WORD_ADDRESSING = 0x00040000,
			/// <summary>
			/// Defines that the application does not support an OnlineChange if at least one of its parent applications has been changes online.
			/// </summary>
			AF_KEEP_AT_PARENT_ONLINE_CHANGE = 0x00080000,
			/// <summary>
			/// Defines that the application shall be granted access variables in other applications within the same task context.
			/// </summary>
			AF_ALLOW_SYMBOLIC_VARIABLE_ACCESS_IN_SYNC_WITH_IEC_TASK = 0x00100000,
			/// <summary>
			/// Defines that the application is an device application.
			/// </summary>
			AF_DEVICE_APPLICATION = 0x00800000,
			/// <summary>
			/// Defines that the execution of all children application will stopped if an exception occurs in this application.
			/// </summary>
			AF_APPLICATION_STOP_PARENT_APPS_ON_EXCEPTION = 0x01000000,
		}
		//--------------------------------------------------------------------
		#endregion
		#region Download Flags
		public enum DownloadFlags
		{
			/// <summary>
			/// The values match the bits used for flag words in PrepareDownload, PrepareBootproject
			/// and Execute_PrepareAndPerform: 0x1 marks a continuation frame, and 0x2 and 0x4 are
			/// set only for commands 5 and 48 when the target supports a boot application on
			/// download.
			/// </summary>
			DLF_CONTINUEDOWNLOAD = 0x1,
			DLF_USEBOOTAPPFROMDOWNLOAD = 0x2,
			DLF_WRITEBOOTAPPLICATION = 0x4
		}
		// Source download timing options
		internal const int DOWNLOAD_SOURCE_AFTER_PROGRAM_DOWNLOAD = 1;
		/// <summary>
		/// These values are compared with ProjectOptionsHelper.SourceDownloadTiming in
		/// Execute_UpdateDownloadContext. All four select the synchronised write-context update
		/// after a boot application was created with a full download, but in every other case 3 is
		/// not among them.
		/// </summary>
		internal const int DOWNLOAD_SOURCE_AFTER_BOOT_PROJECT = 3;
		internal const int DOWNLOAD_SOURCE_AFTER_PROMPT_WHILE_DOWNLOADING = 2;
		internal const int DOWNLOAD_SOURCE_AFTER_BOOT_PROJECT_AND_PROGRAM_DOWNLOAD = 5;
		#endregion

		#region Download Parts
		//--------------------------------------------------------------------
		// Backward compatible downloadparts format: download as much as fits
		// into one service frame and execute this service. Repeat with next
		// frame until everything is downloaded 
		private enum DownloadTasks
		{
			/// <summary>
			/// BuildService advances by casting the task to int and adding one, so the declared
			/// order is the order in which sections go into the frames. Tasks and ReferencedIOs
			/// have no case in the switch, so they leave bResult true and pass straight through;
			/// Done ends the loop.
			/// </summary>
			Toc = 0,
			Pous,
			DynamicModules,
			Tasks,
			ReferencedIOs,
			ExternalFuncs,
			IecFuncs,
			ApplicationInfo,
			CustomDownloadTags,
			Finish,
			Done
		};

		// New streamed downloadparts format: Download the source code as dense
		// steam in one frame. Add this stream as tag 106 as often as needed and
		// execute and repeat the download command until everything is downloaded
		private enum DownloadCompactStreamTasks
		{
			/// <summary>
			/// Used by the BuildService overload without a hex-file flag: CodeStream copies the
			/// prepared binary stream as tag 106 chunks, then Finish appends the finish node
			/// without download info.
			/// </summary>
			CodeStream = 0,
			Finish,
			Done
		}
		#endregion

		#region Dynamic Modules provider
		//--------------------------------------------------------------------
		private enum DynamicModuleType : byte
		{
			/// <summary>
			/// Written as one byte in tag 5 of each module entry. LibraryModule is chosen when the
			/// module reports IsLibraryObject, and only then is tag 6 with the library identifier
			/// written as well.
			/// </summary>
			SourceModule = 0,
			LibraryModule
		}

		/// <summary>
		/// Command byte in tag 1 of each module entry: Create on the first chunk or for any boot
		/// project, Append for later chunks, Load once the last byte has been sent.
		/// </summary>
		private enum DynamicModuleCommand : byte
		{
			Append = 0,
			Create,
			Load
		}
		//--------------------------------------------------------------------
		#endregion

		// State objects to track current execution position
		#region Status objects
		//--------------------------------------------------------------------
		private class ApplicationInfoState
		{
			/// <summary>
			/// Index of the next ApplicationInfo tag, from 0 to 6, so a call resumed in a new frame
			/// skips the tags already written.
			/// </summary>
			internal int nNextInfoTask;
		}

		private class RegisterIecState
		{
			/// <summary>
			/// Index into the compile context's AllSignatures of the next signature to inspect; a
			/// signature cut off by a full frame is retried from here.
			/// </summary>
			internal int nNextSignature;
		}

		private class AddPouState
		{
			/// <summary>
			/// Index of the current code piece; nCodeSent counts the bytes of that piece already
			/// sent and is reset to 0 when the piece completes, so a large piece can span several
			/// frames.
			/// </summary>
			internal int nPouIndex;
			internal int nCodeSent;
			/// <summary>
			/// True => Signature info information has been stored. False => Standby.
			/// </summary>
			internal bool bInfoForSignatureStored;
		}

		private class AddDynamicModuleState
		{
			/// <summary>
			/// Progress through the module list fetched once from the dynamic module provider: the
			/// index of the current module, the bytes of it already sent, and whether its next
			/// entry should carry the Load command.
			/// </summary>
			internal int nModuleIndex;
			internal int nCodeSent;
			internal bool bSendLoadCmd;
			internal IDynamicModule[] DynamicModules;
		}

		private class ExtRefsState
		{
			/// <summary>
			/// One index over the ordinary external references followed by the system application
			/// references.
			/// </summary>
			internal int nIndex;
		}

		private class CompactDownloadStreamState
		{
			/// <summary>
			/// Number of bytes of the source stream already copied into tag 106 chunks; it is both
			/// the read position and the offset written into the next chunk.
			/// </summary>
			internal int nSent;
		}
		//--------------------------------------------------------------------
		#endregion

		#region Construction
		internal DownloadCommand(OnlineApplication app, bool bOnlineChange, bool bBootProject,
			BootProjectTransferMode transferMode)
		{
			// The two flags decide the command in Execute_DetermineCommandType, with boot project
			// taking precedence over online change, and they change what PrepareDownload, AddToc,
			// AddPous and AddDynamicModules write; transferMode affects boot flag 0x0004 and the
			// download-context update.
			_app = app;
			_bOnlineChange = bOnlineChange;
			_bBootProject = bBootProject;
			_transferMode = transferMode;
		}

		internal DownloadCommand(OnlineApplication app, bool bOnlineChange)
		{
			// Leaves _transferMode at the enum's default value and never builds a boot project.
			_app = app;
			_bOnlineChange = bOnlineChange;
			_bBootProject = false;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Set to true by EvaluateReply when a reply carries tag 65407; nothing in this class sets
		/// it back to false.
		/// </summary>
		public bool ServiceNotImplemented
		{
			get
			{
				return _bServiceNotImplemented;
			}
			set
			{
				_bServiceNotImplemented = value;
			}
		}
		/// <summary>
		/// Returns the encryption object: null if no encryption is enabled.
		/// </summary>
		internal EncryptionInfo EncryptionInfo
		{
			get
			{
				return _encryptionInfo;
			}
		}
		/// <summary>
		/// Returns the encryption object using X509 Certificates: null if no encryption or signature is enabled.
		/// </summary>
		internal X509EncryptionInfo X509EncryptionInfo
		{
			get
			{
				return _x509EncryptionInfo;
			}
		}
		#endregion

		#region Methods for Download
		/// <summary>
		/// Sums fixed byte counts for areas, code pieces, external references and the finish node
		/// to give the progress total; the code split into frames is not counted. Each area adds 8
		/// bytes plus 48 once, and each code piece adds its length plus 8, or just 8 when Code is
		/// null. Any exception is caught and reported to debug output, and the method then returns
		/// 1, which keeps the percentage division in ExecuteService from dividing by zero.
		/// </summary>
		private int GetEstimatedDownloadSize(IDownloadInfo dli)
		{
			try
			{
				// Areas, service tag and command
				int nSizeOfAreaArea = dli.Areas.Length * (8);
				int nSizeOfAreas = nSizeOfAreaArea + 48;

				// Code Pieces
				int nSizeOfCodePieces = 0;
				foreach (ICodePiece codePiece in dli.CodePieces)
				{
					if (codePiece.Code != null)
						nSizeOfCodePieces += codePiece.Code.Length + 8;
					else
						nSizeOfCodePieces += 8;
				}

				// External References
				int nSizeOfExtRefs = 0;
				foreach (IExternalReference externalRef in dli.ExternalReferences)
				{
					nSizeOfExtRefs += 12;		// ExtRefInfoTag, 8 byte Pointer Location, 1 byte string tag, 1 byte string length
					nSizeOfExtRefs += 26;		// ExtSegmentInfoTag, 8 byte, ExtDownloadInfoTag 4 byte, 12 byte Pointer Location
					//
					// Take carefull padding until 4 byte aligned into account
					// (Only the necessary part is used in the service, not the PADDING!!!!)
					//
					int nLen = externalRef.Name.Length;
					// Ordinary reference names are padded up to a multiple of 4 and counted twice:
					// a 5-character name pads to 8 and adds 16 bytes on top of the 38 fixed bytes.
					int nModLen = nLen % 4;
					if (nModLen != 0)
						nLen += 4 - nModLen;
					nSizeOfExtRefs += 2 * nLen;
				}

				if (dli is IDownloadInfo3)
				{
					foreach (IExternalReference externalRef in (dli as IDownloadInfo3).SystemApplicationReferences)
					{
						nSizeOfExtRefs += 26;		// ExtDownloadInfoTag, 4 byte including 1 x 12 byte Pointer Location
						//
						// Take carefull padding until 4 byte aligned into account
						// (Only the necessary part is used in the service, not the PADDING!!!!)
						//
						int nLen = externalRef.Name.Length;
						// System application references add 26 fixed bytes plus their padded name
						// counted once; a 6-character name pads to 8, giving 34.
						int nModLen = nLen % 4;
						if (nModLen != 0)
							nLen += 4 - nModLen;
						nSizeOfExtRefs += nLen;
					}
				}

				// Finish node, always at the end of the message
				int nSizeOfFinish = 52;
				// The finish node starts at 52 bytes, and each optional location that the
				// versioned download info actually provides adds 8.
				if (dli.DownloadPOUPointerLocation != null)
					nSizeOfFinish += 8;
				if (dli is IDownloadInfo2 && ((IDownloadInfo2)dli).TargetInformationLocation != null)
					nSizeOfFinish += 8;
				if (dli is IDownloadInfo3 && ((IDownloadInfo3)dli).FunctionReferenceResolutionLocation != null)
					nSizeOfFinish += 8;
				if (dli is IDownloadInfo4 && ((IDownloadInfo4)dli).SegmentInfoLocation != null)
					nSizeOfFinish += 8;
				if (dli is IDownloadInfo6 && ((IDownloadInfo6)dli).ApplicationInfoLocation != null)
					nSizeOfFinish += 8;

				// Now the straightforward stuff is all done:
				// Adding the code requires splitting it into several parts later on, which is
				// zero for boot and transfer to binary file and > zero for transfer to controller.
				// Therefore the code part is not part of this estimation

				return nSizeOfAreas + nSizeOfCodePieces + nSizeOfExtRefs + nSizeOfFinish;
			}
			catch (Exception ex)
			{
				// Builds a diagnostic naming the first null member of a version-6 download info,
				// checked in the listed order, and writes it only to debug output; nothing is
				// rethrown.
				string stDebugMsg = ex.Message + "\r\n\r\n";
				if (dli == null)
					stDebugMsg += @"DLI is null!";
				else
				{
					if (!(dli is IDownloadInfo6))
						stDebugMsg += @"DLI is not Version 6!";
					else
					{
						IDownloadInfo6 dli6 = dli as IDownloadInfo6;
						if (dli6.ApplicationInfoLocation == null)
							stDebugMsg += @"AppInfoLocation is null!";
						else if (dli6.Areas == null)
							stDebugMsg += @"Areas is null!";
						else if (dli6.CodeInitLocation == null)
							stDebugMsg += @"CodeInitLoc is null!";
						else if (dli6.CodePieces == null)
							stDebugMsg += @"CodePieces is null!";
						else if (dli6.DownloadPOUPointerLocation == null)
							stDebugMsg += @"DownloadPouPointerLoc is null!";
						else if (dli6.ExternalReferences == null)
							stDebugMsg += @"ExtRef is null!";
						else if (dli6.FunctionReferenceResolutionLocation == null)
							stDebugMsg += @"FuncRefResoLoc is null!";
						else if (dli6.GlobalExitPointerLocation == null)
							stDebugMsg += @"GlobalPointLoc is null!";
						else if (dli6.GlobalInitPointerLocation == null)
							stDebugMsg += @"Global Init Loc is null!";
						else if (dli6.OnlineChange1Concurrent == null)
							stDebugMsg += @"OnlienChange1 Concurrent is null!";
						else if (dli6.OnlineChange2Repeatable == null)
							stDebugMsg += @"OnlineChange2 Repeat is null!";
						else if (dli6.RelocCodeLocation == null)
							stDebugMsg += @"RelocCode Loc is null!";
						else if (dli6.SegmentInfoLocation == null)
							stDebugMsg += @"Segment Info Loc is null!";
						else if (dli6.SystemApplicationReferences == null)
							stDebugMsg += @"Sys App Ref is null!";
						else if (dli6.TargetInformationLocation == null)
							stDebugMsg += @"Target Info Loc is null!";
					}
				}
				stDebugMsg = string.Format(Strings.DownloadFailedWithDetails, stDebugMsg);

				Debug.WriteLine(stDebugMsg);
				// avoiding throw of exception is the goal
			}
			// Reached only after the catch block, since the try block returns its sum directly.
			return 1;
		}

		/// <summary>
		/// Overload without custom download tag state; EvaluateReply then skips provider results
		/// for reply tags whose low byte is 137.
		/// </summary>
		protected void ExecuteService(ITaggedServiceWriter service, IDownloadInfo dli, IProgressCallback progressCallback,
			int nItemsSendSoFar, int nTotalDownloadSize)
		{
			ExecuteService(service, dli, progressCallback, nItemsSendSoFar, nTotalDownloadSize, null);
		}

		/// <summary>
		/// Sends one frame and blocks until the device answers while keeping the UI responsive. It
		/// starts the asynchronous call, wrapped in EncryptedServiceWriter when X509 info exists,
		/// and polls the wait handle every 10 ms, updating progress and checking for abort between
		/// polls. In finally it ends the call and passes the reply to EvaluateReply, so the reply
		/// is evaluated even when the user cancels.
		/// </summary>
		private void ExecuteService(ITaggedServiceWriter service, IDownloadInfo dli, IProgressCallback progressCallback,
			int nItemsSendSoFar, int nTotalDownloadSize, CustomDownloadTagState cdtState)
		{
			byte byCountInService = 0;
			int nNextItem = 0;
			int nItemsInService = 0;
			int nTotalItems = 0;
			int nProgress = -1;
			bool bAbsoluteProgress = false;	// set to true as soon as absolute progress is reached for the first time

			int nPercent = 0;
			IAsyncResult result = null;

			Debug.Assert(_app.OnlineDevice != null);
			IOnlineDevice onlineDevice = _app.OnlineDevice;

			if (X509EncryptionInfo != null)
			{
				result = onlineDevice.BeginExecuteService(new EncryptedServiceWriter(service, X509EncryptionInfo), null, null);
			}
			else
			{
				result = onlineDevice.BeginExecuteService(service, null, null);
			}

			try
			{
				// Each wake-up reads the status only if the device implements IOnlineDevice2;
				// otherwise nTotalItems stays 0, no in-service count is derived, and only the
				// abort check and message pumping do work.
				while (!result.AsyncWaitHandle.WaitOne(10, false))
				{
					IOnlineDevice2 onlineDevice2 = onlineDevice as IOnlineDevice2;
					if (onlineDevice2 != null)
					{
						onlineDevice2.GetServiceStatus(result, out nTotalItems, out byCountInService, out nNextItem,
							out nProgress);
					}

					// The in-service byte count depends on the reported total: for 16 it is the
					// average of progress and next item, for 32 it is half the next item, and any
					// other value keeps the previous count.
					if (nTotalItems == 16)
					{
						nItemsInService = (nProgress + nNextItem) / 2;
					}
					else if (nTotalItems == 32)
					{
						nItemsInService = nNextItem / 2;
					}

					if (progressCallback is IProgressCallback2)
					{
						// Worked example: with 20000 bytes sent in earlier frames, 5000 in this
						// one and a total of 50000, the callback gets 25000 and text built from
						// 25, 50 and 50 percent. Once 100 percent is reached, the reported value
						// stays at the total for the rest of this call, even if the sum grows past
						// it.
						nPercent = (nItemsSendSoFar + nItemsInService) * 100 / nTotalDownloadSize;

						if (nPercent >= 100 || bAbsoluteProgress)
						{
							string stProgress = string.Format(Strings.ProgressDownloading, 0,
								nTotalDownloadSize / 1000, nTotalDownloadSize / 1000, 100);
							((IProgressCallback2)progressCallback).TaskProgressAbsolute(stProgress, nTotalDownloadSize);
							bAbsoluteProgress = true; // Prevent permanent retransfer of whole value
						}
						else
						{
							string stProgress = string.Format(Strings.ProgressDownloading, 0,
								(nItemsSendSoFar + nItemsInService) / 1000, nTotalDownloadSize / 1000, nPercent);
							((IProgressCallback2)progressCallback).TaskProgressAbsolute(stProgress, nItemsSendSoFar + nItemsInService);
						}
					}
					if (progressCallback != null && progressCallback.Aborting)
					{
						// Thrown from the polling loop; the finally block still ends the
						// asynchronous call and evaluates the reply before the exception leaves
						// this method.
						throw new CancelledByUserException();
					}
					// Pump the message queue...
					Application.DoEvents();
				}
				Debug.Assert(result.IsCompleted);
			}
			finally
			{
				IServiceReader reader = onlineDevice.EndExecuteService(result);

				// Check for replies in async mode
				EvaluateReply(reader, dli, cdtState);
			}
		}

		/// <summary>
		/// Code pieces implementing ICodePiece2 report their length directly, which lets AddPouInfo
		/// send the length of a boot-project piece whose Code array is null; other pieces use the
		/// length of their Code array.
		/// </summary>
		protected int GetCodeLength(ICodePiece code)
		{
			if (code is ICodePiece2)
				return ((ICodePiece2)code).Length;
			else
				return code.Code.Length;
		}

		/// <summary>
		/// Compact-stream variant, used by Execute when a BinaryWriter is given; that writer's
		/// BaseStream is the source read by AddDownloadStream, not a destination. Each time a task
		/// returns false, the partial node is removed, the frame is sent, progress advances by the
		/// frame size, and a continuation frame from PrepareDownload is filled by the same task.
		/// The last frame stays in service for the caller to send.
		/// </summary>
		protected void BuildService(IProgressCallback progressCallback, ref ITaggedServiceWriter service,
			ushort usCmd, IDownloadInfo dli, BinaryWriter binwriter, int nFullSize)
		{
			int nItemsSendSoFar = 0;
			int nHeaderSize = 0;

			DownloadCompactStreamTasks dlTask = DownloadCompactStreamTasks.CodeStream;
			DownloadState downloadState = new DownloadState();

			progressCallback.NextTask(Strings.SendingDownloadInfo, nFullSize, "bytes");

			while (dlTask != DownloadCompactStreamTasks.Done)
			{
				bool bResult = true;
				try
				{
					switch (dlTask)
					{
						case DownloadCompactStreamTasks.CodeStream:
							// Boot projects skip the stream and go straight to the finish node.
							if (!_bBootProject)
							{
								nHeaderSize = service.Size;
								bResult = AddDownloadStream(service, downloadState, binwriter);
								Debug.WriteLine(string.Format("DownloadCommand# Size of Toc={0}", service.Size - nHeaderSize));
							}
							break;
						case DownloadCompactStreamTasks.Finish:
							nHeaderSize = service.Size;
							// Passing null download info makes AddFinishNode write only the
							// version tags and, with X509 info, the empty license tag.
							bResult = AddFinishNode(service, downloadState, null);
							if (X509EncryptionInfo != null)
							{
								// Tells the X509 wrapper whether the finish node fit; it is set on
								// every attempt, so it ends true once the node is in a frame.
								X509EncryptionInfo.DownloadFinished = bResult;
							}
							Debug.WriteLine(string.Format("DownloadCommand# Size of Finish={0}",
								service.Size - nHeaderSize));
							break;
						case DownloadCompactStreamTasks.Done:
							break;
					}

					if (bResult)
					{
						// Reset runs only when a task completes; on the false path the task's
						// state object is left in place, so the next frame resumes where the task
						// stopped.
						downloadState.Reset();
						dlTask = (DownloadCompactStreamTasks)((int)dlTask + 1);
					}
					else
					{
						Debug.WriteLine(string.Format("DownloadCommand# Partitioned transfer of {0}: {1} bytes",
							dlTask.ToString(), service.Size - nHeaderSize));

						// Remove last appended node - was incomplete in some way
						if ((downloadState.Parent != null) && (downloadState.NodeToDelete >= 0))
							downloadState.Parent.RemoveAt(downloadState.NodeToDelete);

						// Transfer service and prepare a new one...
						ExecuteService(service, dli, progressCallback, nItemsSendSoFar, nFullSize);

						if (!(progressCallback is IProgressCallback2))
							progressCallback.TaskProgress(Strings.ProgressDownloadingOld, service.Size);
						nItemsSendSoFar += service.Size;

						service = PrepareDownload(usCmd, true, dli);
					}
				}
				catch (EndOfBufferException)
				{
					// should not happen any longer
					Debug.Assert(false, "BuildService: No more End of Buffer Exceptions expected.");
				}
			}
		}

		/// <summary>
		/// Sectioned variant for normal downloads, online changes and boot project files, walking
		/// DownloadTasks from Toc to Finish. When a task returns false, the half-built node is
		/// removed and the full frame goes either to binwriter (continuing with PrepareBootproject)
		/// or to the device (continuing with PrepareDownload), and the same task resumes in the new
		/// frame. A LicenseExceeded reply stops the loop, and Execute then passes a
		/// LicenseExceededException to the application's download callbacks. The final frame is
		/// handed back through service.
		/// </summary>
		protected void BuildService(IProgressCallback progressCallback, ref ITaggedServiceWriter service,
			ushort usCmd, IDownloadInfo dli, BinaryWriter binwriter, int nFullSize, bool bForHexFile,
			CustomDownloadTagState cdtState)
		{
			int nItemsSendSoFar = 0;
			int nCodeItemsSend = 0;
			int nHeaderSize = 0;

			DownloadTasks dlTask = DownloadTasks.Toc;
			DownloadState downloadState = new DownloadState();

			progressCallback.NextTask(Strings.SendingDownloadInfo, nFullSize, "bytes");

			while (dlTask != DownloadTasks.Done)
			{
				bool bResult = true;
				try
				{
					switch (dlTask)
					{
						case DownloadTasks.Toc:
							// The table of contents is left out of boot projects.
							if (!_bBootProject)
							{
								nHeaderSize = service.Size;
								bResult = AddToc(service,
									downloadState,
									dli, bForHexFile);
								Debug.WriteLine(string.Format("DownloadCommand# Size of Toc={0}", service.Size - nHeaderSize));
							}
							break;
						case DownloadTasks.Pous:
							nHeaderSize = service.Size;
							// For hex files AddToc reports zero POUs, and the POU code itself is
							// skipped here.
							if (!bForHexFile)
							{
								bResult = AddPous(service,
									downloadState,
									dli.CodePieces, out nCodeItemsSend);
								Debug.WriteLine(string.Format("DownloadCommand# Size of POUs={0}",
									service.Size - nHeaderSize));
							}
							break;
						case DownloadTasks.DynamicModules:
							nHeaderSize = service.Size;
							// Dynamic modules are sent only with full downloads, never with an
							// online change.
							if (!_bOnlineChange)
							{
								bResult = AddDynamicModules(service, downloadState, out nCodeItemsSend);
								Debug.WriteLine(string.Format("DownloadCommand# Size of DynamicModule={0}",
									service.Size - nHeaderSize));
							}
							break;
						case DownloadTasks.ExternalFuncs:
							nHeaderSize = service.Size;
							bResult = AddExternalFuncs(service,
								downloadState, dli);
							Debug.WriteLine(string.Format("DownloadCommand# Size of ExternalFuncs={0}",
								service.Size - nHeaderSize));
							break;
						case DownloadTasks.IecFuncs:
							nHeaderSize = service.Size;
							bResult = AddRegisterIecFunctions(service, downloadState, dli);
							Debug.WriteLine(string.Format("DownloadCommand# Size of RegisterIecFunctions={0}",
								service.Size - nHeaderSize));
							break;
						case DownloadTasks.ApplicationInfo:
							nHeaderSize = service.Size;
							bResult = AddApplicationInfo(service, downloadState, dli, usCmd);
							Debug.WriteLine(string.Format("DownloadCommand# Size of ApplicationInfo={0}",
								service.Size - nHeaderSize));
							break;
						case DownloadTasks.CustomDownloadTags:
							nHeaderSize = service.Size;
							// cdtState reaches AddCustomDownloadTags through downloadState.State,
							// which that method casts back; without cdtState this task passes
							// straight through.
							if (cdtState != null)
							{
								downloadState.State = cdtState;
								bResult = AddCustomDownloadTags(service, downloadState, dli);
								Debug.WriteLine(string.Format("DownloadCommand# Size of Custom Download Tags={0}",
									service.Size - nHeaderSize));
							}
							break;
						case DownloadTasks.Finish:
							nHeaderSize = service.Size;
							// If the finish node does not fit, AddFinishNode has already recorded
							// it in Parent and NodeToDelete, so it is removed below and written
							// again in the next frame.
							bResult = AddFinishNode(service, downloadState,
								dli);
							if (X509EncryptionInfo != null)
							{
								X509EncryptionInfo.DownloadFinished = bResult;
							}
							Debug.WriteLine(string.Format("DownloadCommand# Size of Finish={0}",
								service.Size - nHeaderSize));
							break;
						case DownloadTasks.Done:
							break;
					}

					if (bResult == true)
					{
						downloadState.Reset();
						dlTask = (DownloadTasks)((int)dlTask + 1);
						// Tell the providers, that this download tag is finished...
						if (cdtState != null)
						{
							// dlTask has already advanced here. When providers asked for the
							// existing download tags, the bytes added to the frame so far are
							// copied into cdtState after each completed task. Before
							// CustomDownloadTags they are only appended; on reaching
							// CustomDownloadTags the stream is also flushed, and on reaching
							// Finish it is closed.
							if (cdtState.ExistingDownloadTagsRequested)
							{
								// send collected download tag data from frame to stream
								if (dlTask < DownloadTasks.CustomDownloadTags)
								{
									AddTagDataToStream(ref service, cdtState, false);
								}
								else if (dlTask == DownloadTasks.CustomDownloadTags)
								{
									AddTagDataToStream(ref service, cdtState, false);
									cdtState.Flush();
								}
								else if (dlTask == DownloadTasks.Finish)
								{
									cdtState.Close();
								}
							}
						}
					}
					else
					{
						if (dlTask == DownloadTasks.Pous)
						{
							Debug.WriteLine(string.Format("DownloadCommand# Transfered {0} bytes of code in {1} bytes of data",
								nItemsSendSoFar, service.Size - nHeaderSize));
						}
						else
						{
							Debug.WriteLine(string.Format("DownloadCommand# Partitioned transfer of {0}: {1} bytes",
								dlTask.ToString(), service.Size - nHeaderSize));
						}

						// Remove last appended node - was incomplete in some way
						if ((downloadState.Parent != null) && (downloadState.NodeToDelete >= 0))
							downloadState.Parent.RemoveAt(downloadState.NodeToDelete);

						// Special case for creating a downloadable binary
						if (binwriter != null)
						{
							// Write the service to the file and prepare a new one...
							if (X509EncryptionInfo != null)
							{
								// In file mode the frame is written, encrypted when X509 info
								// exists, and replaced by a continuation boot project frame; no
								// reply is read, so Reply is unchanged.
								EncryptedServiceWriter encryptedService = new EncryptedServiceWriter(service, X509EncryptionInfo);
								encryptedService.WriteTo(binwriter);
							}
							else
							{
								service.WriteTo(binwriter);
							}
							service = PrepareBootproject(true);
						}
						else
						{
							// Before a device frame leaves, the tag bytes added since the last
							// copy are saved into cdtState with bPartial true, so the copy offset
							// restarts at 0 for the next frame.
							if (cdtState != null)
							{
								if (cdtState.ExistingDownloadTagsRequested)
								{
									// send collected download tag data from frame to stream
									if ((int)dlTask < (int)DownloadTasks.CustomDownloadTags)
									{
										AddTagDataToStream(ref service, cdtState, true);
									}
								}
							}

							// Transfer service and prepare a new one...
							ExecuteService(service, dli, progressCallback, nItemsSendSoFar, nFullSize);
							// A LicenseExceeded reply ends the task loop at once, without
							// preparing another frame.
							if (Reply == ERROR.LicenseExceeded)
								break; // BuildService() loop -> exception thrown in Execute()
							if (!(progressCallback is IProgressCallback2))
								progressCallback.TaskProgress(Strings.ProgressDownloadingOld, service.Size);
							// nItemsSendSoFar counts serialized frame bytes, the same unit as the
							// size estimate used for progress.
							nItemsSendSoFar += service.Size;
							service = PrepareDownload(usCmd, true, dli);
						}
					}
				}
				catch (EndOfBufferException)
				{
					// should not happen any longer
					Debug.Assert(false, "BuildService: No more End of Buffer Exceptions expected.");
				}
			}
		}

		/// <summary>
		/// Copies the serialized bytes of the current frame into cdtState.DownloadedTags without
		/// repeating what an earlier call already copied. The first call for a frame writes the
		/// whole frame and stores its size in ServiceOffset; later calls serialize the frame into a
		/// scratch stream and append only the bytes past that offset. For example, a frame copied
		/// at 200 bytes that has grown to 350 appends 150 bytes. With bPartial the offset goes back
		/// to 0, because the next frame starts empty.
		/// </summary>
		private void AddTagDataToStream(ref ITaggedServiceWriter service, CustomDownloadTagState cdtState,
			bool bPartial)
		{
			BinaryWriter bw = new BinaryWriter(new ChunkedMemoryStream());

			if (cdtState != null && cdtState.ExistingDownloadTagsRequested)
			{
				if (cdtState.DownloadedTags != null)
				{
					if (cdtState.ServiceOffset == 0)
					{
						service.WriteTo(cdtState.DownloadedTags);
						cdtState.ServiceOffset = service.Size;
					}
					else
					{
						// encompass the whole line in one shot, partial writes are allowed for data streams
						service.WriteTo(bw);
						bw.Flush();
						int iCount = (int)bw.BaseStream.Length - cdtState.ServiceOffset;
						if (iCount > 0)
						{
							byte[] buffer = new byte[iCount];
							bw.BaseStream.Seek(cdtState.ServiceOffset, SeekOrigin.Begin);
							bw.BaseStream.Read(buffer, 0, buffer.Length);
							cdtState.DownloadedTags.Write(buffer, 0, buffer.Length);
							cdtState.ServiceOffset = (int)bw.BaseStream.Length;
						}
						bw.Close();
					}

					if (bPartial)
					{
						// service finished -> next offset will be zero
						cdtState.ServiceOffset = 0;
					}
				}
			}
		}

		/// <summary>
		/// Creates a boot usb restore project
		/// </summary>
		internal void CreateBootProject(BinaryWriter writer, bool bHexFile)
		{
			// define all tags for the application
			ushort usGlobal = 129;
			ushort usGlobalInfoAppName = 112;
			ushort usGlobalInfoGuid1 = 113;
			ushort usGlobalInfoParentAppName = 114;
			ushort usGlobalInfoParentApp = 115;
			ushort usGlobalInfoGuid2 = 116;
			ushort usGlobalInfoTargetVersion = 117;
			ushort usGlobalInfoTargetVersion2 = 118;
			ushort usGlobalInfoTargetType = 119;

			// Writes the USB restore image as three consecutive parts. The first is a complex tag
			// with the application name, IDs, session, target identity and parent name. The second
			// is a device service built by CreateAppOnDeviceService, and the third is the download
			// stream from StreamDownloadCommand. The byte order of both headers follows the code
			// generator's Motorola setting.
			ICompileContext compileContext = APEnvironment.LanguageModelMgr.GetCompileContext(_app.ApplicationGuid);
			TargetByteOrder byteOrder = TargetByteOrder.LittleEndian;
			if (compileContext.Codegenerator.MotorolaByteOrder)
				byteOrder = TargetByteOrder.BigEndian;

			// create the complex containing the boot application information
			ITaggedServiceWriter globalTagService = new TaggedServiceWriter(int.MaxValue,
				52565, byteOrder, 2L, 5, 0);
			// The writer is created with int.MaxValue as its size limit, so the info complex is
			// never split.
			IComplexNodeWriter BootAppInfoComplex = globalTagService.AddComplexTag(usGlobal);

			// create the boot app name tag
			IDataNodeWriter ApplicationNameTag = BootAppInfoComplex.AddDataTag(usGlobalInfoAppName,
				ContentAlignment.Align40);
			ApplicationNameTag.Write(_app.ApplicationName, Encoding.ASCII);
			ApplicationNameTag.AlignWithFillByte(0);	// 0 = ASCII/ANSI null

			// create the boot app image/package id tag
			IDataNodeWriter ApplicationIdTag = BootAppInfoComplex.AddDataTag(usGlobalInfoGuid1,
				ContentAlignment.Align40);

			if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 2, 2, 40))
			{
				Guid codeId;
				Guid dataId;
				APEnvironment.LanguageModelMgr.GetDownloadIds(_app.ApplicationGuid, out codeId, out dataId);
				ApplicationIdTag.Write(codeId.ToByteArray());
				ApplicationIdTag.Write(dataId.ToByteArray());
			}
			else
			{
				ApplicationIdTag.Write(_app.CodeId.ToByteArray());
				ApplicationIdTag.Write(_app.DataId.ToByteArray());
			}

			// write the parent code ID
			if (_app.OnlApplObject.ParentApplicationGuid != Guid.Empty)
			{
				// The parent tag is written only when the parent application is found; a missing
				// parent simply leaves it out.
				IOnlineApplication parentApp = APEnvironment.OnlineMgr.GetApplication(_app.OnlApplObject.ParentApplicationGuid);
				if (parentApp != null)
				{
					IDataNodeWriter GlobalInfoParentAppTag = BootAppInfoComplex.AddDataTag(usGlobalInfoParentApp,
						ContentAlignment.Align40);
					if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 2, 2, 40))
					{
						Guid codeId;
						Guid dataId;
						APEnvironment.LanguageModelMgr.GetDownloadIds(parentApp.ApplicationGuid, out codeId, out dataId);
						GlobalInfoParentAppTag.Write(codeId.ToByteArray());
						GlobalInfoParentAppTag.Write(dataId.ToByteArray());
					}
					else
					{
						GlobalInfoParentAppTag.Write(parentApp.CodeId.ToByteArray());
						GlobalInfoParentAppTag.Write(parentApp.DataId.ToByteArray());
					}
				}
			}

			// write the session id of the application
			BootAppInfoComplex.AddDataTag(usGlobalInfoGuid2, ContentAlignment.Align40).Write(_app.ApplicationSessionId);

			// write the target version on which the boot application was built
			IDataNodeWriter targetVersionTag = BootAppInfoComplex.AddDataTag(usGlobalInfoTargetVersion,
				ContentAlignment.Align40);

			IDeviceObject pDevice = OnlineDevice.GetDeviceObjectFromGuid(_app.DeviceGuid);
			IDeviceIdentification pDi = pDevice.DeviceIdentification;
			uint id = 0;
			try
			{
				// The device Id is read as two hexadecimal words separated by a space, so "0004
				// 1002" gives 0x00041002; any parse failure, including a missing second word,
				// leaves 0.
				string[] sIdSplit = pDi.Id.Split(new[] { ' ' });
				ushort high = ushort.Parse(sIdSplit[0], System.Globalization.NumberStyles.HexNumber);
				ushort low = ushort.Parse(sIdSplit[1], System.Globalization.NumberStyles.HexNumber);
				id = (((uint)high << 16) | (uint)low);
			}
			catch
			{
			}
			targetVersionTag.Write(id);

			if (pDi != null)
			{
				IDataNodeWriter bTargetType = BootAppInfoComplex.AddDataTag(usGlobalInfoTargetType,
					ContentAlignment.Align40);
				bTargetType.Write(pDi.Type);

				// write the target version on which the boot application was built
				IDataNodeWriter targetVersionTag2 = BootAppInfoComplex.AddDataTag(usGlobalInfoTargetVersion2,
					ContentAlignment.Align40);
				uint id2 = 0;
				try
				{
					Version version;
					if (Version.TryParse(pDi.Version, out version))
						id2 = ((uint)version.Major << 24)
							| ((uint)version.Minor << 16)
							| (uint)(version.Build*256)
							| (uint)version.Revision;
				}
				catch
				{
				}
				targetVersionTag2.Write(id2);
			}

			// The parent name tag is skipped only when the name equals the empty string.
			if (_app.ParentApplicationName != string.Empty)
			{
				IDataNodeWriter GlobalInfoParentAppTag = BootAppInfoComplex.AddDataTag(usGlobalInfoParentAppName,
					ContentAlignment.Align40);
				GlobalInfoParentAppTag.Write(_app.ParentApplicationName, Encoding.ASCII);
				GlobalInfoParentAppTag.AlignWithFillByte(0);
			}

			// write boot app information complex to the file
			BootAppInfoComplex.WriteTo(writer);

			// add the device parameters
			ITaggedServiceWriter oDeviceServiceWriter = new TaggedServiceWriter(int.MaxValue,
				52565, byteOrder, 2L, 3, 0);
			// The device parameters follow the info complex in the file, in their own unlimited
			// service whose header arguments use 3 where the info writer uses 5.
			string parentAppName = _app.ParentApplicationName;
			_app.CreateAppOnDeviceService(oDeviceServiceWriter, parentAppName);
			oDeviceServiceWriter.WriteTo(writer);

			// write the download stream
			StreamDownloadCommand(writer, bHexFile);
		}

		/// <summary>
		/// Creates a code file for a boot project
		/// </summary>
		internal void StreamDownloadCommand(BinaryWriter writer, bool bHexFile)
		{
			// Uses the offline boot project info rather than a live download info, and no frame is
			// sent to a device. X509 settings take priority over dongle encryption, whose setup
			// also posts a warning. BuildService writes every full frame to writer, and the last
			// frame is written here after the progress operation ends.
			IDownloadInfo offlinedli = APEnvironment.DownloadInfoProvider.GetOfflineBootProjectInfo(_app.ApplicationGuid);
			if (offlinedli == null)
			{
				throw new OnlineManagerException(string.Format(
					Strings.ErrNoDownloadInfo,
					_app.ApplicationName));
			}
			IOnlineApplicationObject6 oApp6 = OnlineApplication.GetOnlApplObjectFromGuid(_app.ApplicationGuid) as IOnlineApplicationObject6;
			IOnlineApplicationObject9 oApp9 = oApp6 as IOnlineApplicationObject9;
			if (oApp9 != null
				&& (oApp9.EncryptedDownloadWithX509Certificates
					|| oApp9.SignDownloadWithX509Certificate))
			{
				_x509EncryptionInfo = new X509EncryptionInfo(oApp9, _app.ApplicationName);
			}
			else if (oApp6 != null && oApp6.EncryptedDownload)
			{
				Helper.AddDownloadMessage(Strings.Warning_DongleEncryption_Unsecure, Severity.Warning, _app.ApplicationGuid);
				_encryptionInfo = OnlineApplication.EncryptDownloadCode(offlinedli, oApp6.FirmCode, oApp6.ProductCode);
			}

			int nFullSize = GetEstimatedDownloadSize(offlinedli);

			ITaggedServiceWriter service = PrepareBootproject(false);

			IProgressCallback progressCallback = APEnvironment.Engine.StartLengthyOperation();
			try
			{
				CustomDownloadTagState cdtState = new CustomDownloadTagState();
				// Command 5 only matters to AddApplicationInfo here, where it selects the last
				// modification time as the time stamp; continuation frames come from
				// PrepareBootproject, which takes no command.
				BuildService(progressCallback, ref service,
					(ushort)5,
					offlinedli, writer, nFullSize, bHexFile, cdtState);
			}
			finally
			{
				progressCallback.Finish();
			}

			if (X509EncryptionInfo != null)
			{
				EncryptedServiceWriter es = new EncryptedServiceWriter(service, X509EncryptionInfo);
				es.WriteTo(writer);
			}
			else
			{
				service.WriteTo(writer);
			}
		}

		/// <summary>
		/// Performs a download or an online change of the given download information
		/// </summary>
		internal bool Execute(ref System.Guid guidDataId, ref System.Guid guidCodeId,
			IDownloadInfo dli, BinaryWriter binwriter, long lDownloadStreamLen, int maxDownloadSize = -1)
		{
			// Encryption info must exist before the command is chosen, because dongle encryption
			// selects 52, and OnBeforeDownload receives that command. When maxDownloadSize is
			// positive and the size exceeds it, nothing is sent and Reply becomes
			// MaxSourceDownloadSizeExceeded, yet the during and after callbacks still run. The IDs
			// are copied out only on success, and the method returns true only when Reply is Ok.
			Execute_PrepareEncryptionInfo(dli, binwriter);
			ushort usCmd = Execute_DetermineCommandType(binwriter);

			_app.OnBeforeDownload(usCmd);

			int nFullSize;
			// A stream length of 0 means there is no prepared stream, so the size is estimated
			// from the download info; otherwise the stream length is the progress total.
			if (lDownloadStreamLen == 0)
				nFullSize = GetEstimatedDownloadSize(dli);
			else
				nFullSize = (int)lDownloadStreamLen;

			Exception ex = null;
			if ((maxDownloadSize > 0) && (nFullSize > maxDownloadSize))
			{
				_reply = ERROR.MaxSourceDownloadSizeExceeded;
			}
			else
			{
				Execute_PrepareAndPerform(usCmd, dli, binwriter, nFullSize);
			}

			if (Reply == ERROR.Ok)
			{
				guidCodeId = dli.CodeId;
				guidDataId = dli.DataId;
			}
			else if (Reply == ERROR.Exception)
				ex = new AppInvalidException(Strings.AppInvalidException, _app.ApplicationName);
			else if (Reply == ERROR.LicenseExceeded)
				ex = new LicenseExceededException(Strings.Error_LicenseExceeded);

			bool bFastOnlineChange = false;
			// an online change is a fast online change when the compile context reports it
			ICompileContext19 compctx19 = APEnvironment.LanguageModelMgr.GetCompileContext(_app.ApplicationGuid) as ICompileContext19;
			// A fast online change is reported only for command 6 and only when the compile
			// context implements ICompileContext19.
			if ((compctx19 != null) && (usCmd == 6) && compctx19.bFastOnlineChange)
			{
				bFastOnlineChange = true;
			}

			_app.OnDuringDownload(usCmd, ex);
			_app.OnAfterDownload(usCmd, ex, _transferMode, bFastOnlineChange);

			return (Reply == ERROR.Ok);
		}

		/// <summary>
		/// Only device downloads, where binwriter is null, set up encryption here. X509 encryption
		/// or signing returns at once, so dongle encryption is considered only when neither X509
		/// option is set. EncryptDownloadCode then returns the EncryptionInfo whose fields
		/// PrepareDownload writes as tag 8 and whose key AddPous uses to encrypt code.
		/// </summary>
		private void Execute_PrepareEncryptionInfo(IDownloadInfo dli, BinaryWriter binwriter)
		{
			if (binwriter == null)
			{
				IOnlineApplicationObject9 oApp9 = OnlineApplication.GetOnlApplObjectFromGuid(_app.ApplicationGuid)
					as IOnlineApplicationObject9;
				if (oApp9 != null)
				{
					if (oApp9.EncryptedDownloadWithX509Certificates
						|| oApp9.SignDownloadWithX509Certificate)
					{
						_x509EncryptionInfo = new X509EncryptionInfo(oApp9, _app.ApplicationName);
						return;
					}
				}

				IOnlineApplicationObject6 oApp6 = OnlineApplication.GetOnlApplObjectFromGuid(_app.ApplicationGuid) as IOnlineApplicationObject6;
				if (oApp6 != null && oApp6.EncryptedDownload)
				{
					Helper.AddDownloadMessage(Strings.Warning_DongleEncryption_Unsecure, Severity.Warning, _app.ApplicationGuid);
					_encryptionInfo = OnlineApplication.EncryptDownloadCode(dli, oApp6.FirmCode, oApp6.ProductCode);
				}
			}
		}

		/// <summary>
		/// Priority order: boot project, online change, dongle encryption, a given binwriter, then
		/// plain download. A boot project with encryption still uses 35, and X509 settings never
		/// change the command.
		/// </summary>
		private ushort Execute_DetermineCommandType(BinaryWriter binwriter)
		{
			ushort usCmd;
			if (_bBootProject)
			{
				usCmd = 35;
			}
			else if (_bOnlineChange)
			{
				usCmd = 6;
			}
			else if (EncryptionInfo != null)
			{
				usCmd = 52;
			}
			else if (binwriter != null)
			{
				usCmd = 48;
			}
			else
			{
				usCmd = 5;
			}
			return usCmd;
		}

		/// <summary>
		/// Runs the abortable transfer: sets _usFlags, prepares the first frame, fills frames
		/// through the matching BuildService overload, then sends the last frame itself and reports
		/// 100 percent. The download context is updated only for non-boot transfers whose Reply is
		/// Ok, and progress is closed in finally whatever happens.
		/// </summary>
		private void Execute_PrepareAndPerform(ushort usCmd, IDownloadInfo dli, BinaryWriter binwriter, int nFullSize)
		{
			IProgressCallback progressCallback = APEnvironment.Engine.StartLengthyOperation();
			progressCallback.Abortable = true;

			try
			{
				ITaggedServiceWriter service;

				// online app object needed
				IOnlineApplicationObject5 onlApp = OnlineApplication.GetOnlApplObjectFromGuid(_app.ApplicationGuid) as IOnlineApplicationObject5;

				// Flag handling if supported boot application
				_usFlags = 0;
				// _usFlags starts at 0 for each call and gains boot bits only when the target
				// supports a boot application on download and the command is 5 or 48;
				// PrepareDownload later adds the continuation bit.
				if (onlApp != null && onlApp.TargetSupportsBootApplicationOnDownload)
				{
					if (usCmd == 5
						|| usCmd == 48)
					{
						_usFlags |= 0x0002;		// Use boot app from download

						// Because && binds tighter than ||, this reads Create || (Default &&
						// CreateBootApplicationOnDownload), so mode Create sets 0x0004 whatever
						// the setting says.
						if (_transferMode == BootProjectTransferMode.Create
							|| _transferMode == BootProjectTransferMode.Default
								&& onlApp.BootApplicationSettings.CreateBootApplicationOnDownload)
						{
							_usFlags |= 0x0004;	// Create a boot project on device/controller
						}
					}
				}

				service = PrepareDownload(usCmd, false, dli);
				CustomDownloadTagState cdtState = new CustomDownloadTagState();

				if (binwriter != null)
				{
					BuildService(progressCallback, ref service, usCmd, dli, binwriter, nFullSize);
				}
				else
				{
					BuildService(progressCallback, ref service, usCmd, dli, null, nFullSize, false, cdtState);
				}

				// The estimate can be smaller than the bytes actually built; raising it to the
				// last frame's size keeps the starting offset nFullSize - service.Size from going
				// negative.
				if (nFullSize < service.Size)
					nFullSize = service.Size;
				ExecuteService(service, dli, progressCallback, nFullSize - service.Size, nFullSize, cdtState);
				if (!(progressCallback is IProgressCallback2))
					progressCallback.TaskProgress(Strings.ProgressDownloadingOld, service.Size);
				else
				{
					string stProgress = string.Format(Strings.ProgressDownloading, 0,
						nFullSize / 1000, nFullSize / 1000, 100);
					((IProgressCallback2)progressCallback).TaskProgressAbsolute(stProgress, nFullSize);
				}

				// Update change state
				if (!_bBootProject && Reply == ERROR.Ok)
				{
					Execute_UpdateDownloadContext(onlApp);
				}
			}
			finally
			{
				progressCallback.Finish();
			}
		}

		/// <summary>
		/// When a boot application was created with this full download, either by the setting or by
		/// Create mode, timings 1, 2, 3 and 5 select the synchronised write-context update and
		/// others the plain update, both with the extra true argument. In every other case,
		/// including online changes, only timings 1, 2 and 5 select the synchronised update, and
		/// timing 3 falls to the plain one.
		/// </summary>
		private void Execute_UpdateDownloadContext(IOnlineApplicationObject5 oapplobj)
		{
			if (oapplobj != null)
			{
				if (oapplobj.BootApplicationSettings.CreateBootApplicationOnDownload
					|| _transferMode == BootProjectTransferMode.Create)
				{
					if (!_bOnlineChange)
					{
						if ((ProjectOptionsHelper.SourceDownloadTiming ==
							DOWNLOAD_SOURCE_AFTER_BOOT_PROJECT)
							|| (ProjectOptionsHelper.SourceDownloadTiming ==
								DOWNLOAD_SOURCE_AFTER_PROGRAM_DOWNLOAD)
							|| (ProjectOptionsHelper.SourceDownloadTiming ==
								DOWNLOAD_SOURCE_AFTER_BOOT_PROJECT_AND_PROGRAM_DOWNLOAD)
							|| (ProjectOptionsHelper.SourceDownloadTiming ==
								DOWNLOAD_SOURCE_AFTER_PROMPT_WHILE_DOWNLOADING))
						{
							APEnvironment.LanguageModelMgr.UpdateDownloadContextSynchWriteContext(
								_app.ApplicationGuid, true);
						}
						else
						{
							APEnvironment.LanguageModelMgr.UpdateDownloadContext(
								_app.ApplicationGuid, true);
						}
						return;
					}
				}
			}

			if ((ProjectOptionsHelper.SourceDownloadTiming ==
				DOWNLOAD_SOURCE_AFTER_PROGRAM_DOWNLOAD)
				|| (ProjectOptionsHelper.SourceDownloadTiming ==
					DOWNLOAD_SOURCE_AFTER_BOOT_PROJECT_AND_PROGRAM_DOWNLOAD)
				|| (ProjectOptionsHelper.SourceDownloadTiming ==
					DOWNLOAD_SOURCE_AFTER_PROMPT_WHILE_DOWNLOADING))
			{
				APEnvironment.LanguageModelMgr.UpdateDownloadContextSynchWriteContext(
					_app.ApplicationGuid);
			}
			else
			{
				APEnvironment.LanguageModelMgr.UpdateDownloadContext(_app.ApplicationGuid);
			}
		}
		#endregion

		#region Test for results
		/// <summary>
		/// The four getters return arrays built from the lists that EvaluateReply fills across all
		/// frames of this command.
		/// </summary>
		internal string[] GetUnresolvedApplications()
		{
			return _unresolvedApplications.ToArray();
		}

		internal string[] GetUnresolvedReferences()
		{
			string[] aReferences = new string[_unresolvedReferences.Count];
			_unresolvedReferences.CopyTo(aReferences);
			return aReferences;
		}

		internal SignatureMismatch[] GetSignatureMismatches()
		{
			SignatureMismatch[] aSignatureMismatches = new SignatureMismatch[_signatureMismatches.Count];
			_signatureMismatches.CopyTo(aSignatureMismatches);
			return aSignatureMismatches;
		}

		internal VersionMismatch[] GetVersionMismatches()
		{
			VersionMismatch[] aVersionMismatches = new VersionMismatch[_versionMismatches.Count];
			_versionMismatches.CopyTo(aVersionMismatches);
			return aVersionMismatches;
		}
		#endregion

		#region Internal Methods to build a service
		/// <summary>
		/// Starts as Ok and is changed only by EvaluateReply and by the size check in Execute.
		/// </summary>
		internal ERROR Reply
		{
			get { return _reply; }
		}

		protected ITaggedServiceWriter PrepareBootproject(bool bContinue)
		{
			ICompileContext ccOfflineTestGlobalVars = APEnvironment.LanguageModelMgr.GetCompileContext(_app.ApplicationGuid);
			// due to packed initial value streaming, the ushort local flags are not identical to the remote flags
			ushort usFlags = 0;

			// But both use a byteorder tag in the service header
			TargetByteOrder byteOrder = TargetByteOrder.LittleEndian;
			if (ccOfflineTestGlobalVars.Codegenerator.MotorolaByteOrder)
				byteOrder = TargetByteOrder.BigEndian;


			IDeviceObject pDevice = OnlineDevice.GetDeviceObjectFromGuid(_app.DeviceGuid);
			ITargetSettings pTargetSettings = APEnvironment.TargetSettingsMgr.Settings.
				GetTargetSettingsById(pDevice.DeviceIdentification);
			string targetVersion = LocalTargetSettings.RuntimeVersion.GetStringValue(pTargetSettings);
			Version revision = new Version(0,0,0,0);
			try
			{
				revision = new Version(targetVersion);
			}
			catch
			{
			}
			bool bError = false;
			if (revision >= new Version(3, 5, 0, 0))
			{
				ITargetSection RuntimeSection = pTargetSettings.Sections["onlinemanager"];
				if (RuntimeSection == null)
					bError = true;
				else if (RuntimeSection.Settings["communication-buffer-size"] == null)
					bError = true;
			}
			if (bError)
			{
				throw new OnlineManagerException(string.Format(
					Strings.ErrNoBufferSizeException,
					_app.ApplicationName));
			}
			ITaggedServiceWriter service = new TaggedServiceWriter(
				LocalTargetSettings.CommunicationBufferSize.GetIntValue(pTargetSettings),
				52565,
				byteOrder,
				2L, 5, 0);

			if (bContinue)
			{
				usFlags |= 0x0001;
				_nSequenceNumber++;
			}

			if (X509EncryptionInfo != null)
			{
				X509EncryptionInfo.AddEncryptionTags(service);
			}

			IDataNodeWriter applicationInfo = 
				service.AddDataTag(0, ContentAlignment.Align40);
			applicationInfo.Write((uint)_app.ApplicationSessionId);
			applicationInfo.Write(usFlags);
			applicationInfo.Write((ushort)0);

			if (X509EncryptionInfo != null && X509EncryptionInfo.CertForSigning != null)
			{
				service.AddDataTag(9,
					ContentAlignment.Align40).Write(_nSequenceNumber);
			}
			else if (EncryptionInfo != null)
			{
				IDataNodeWriter applicationLicense = service.AddDataTag(8,
					ContentAlignment.Align40);
				applicationLicense.Write(EncryptionInfo._FirmCode);
				applicationLicense.Write(EncryptionInfo._ProductCode);
				applicationLicense.Write(EncryptionInfo._EncryptionCode);
				applicationLicense.Write(EncryptionInfo._CRC);
				applicationLicense.Write(EncryptionInfo._EncryptedKey);
			}

			return service;
		}

		/// <summary>
		/// Creates a frame from the connected device and throws if none is connected. Boot project
		/// frames carry the session ID in complex 129, tag 17, plus the sequence or license tag.
		/// Other frames carry tag 0 with session ID and _usFlags. The first frame also holds code
		/// and data IDs, the sequence or license tag and, for online changes, the licensed metrics;
		/// continuation frames add only the sequence tag when signing.
		/// </summary>
		protected ITaggedServiceWriter PrepareDownload(ushort usCmd, bool bContinue, IDownloadInfo dli)
		{
			if (_app.OnlineDevice == null)
				Helper.ThrowDeviceNotConnectedException();

			ITaggedServiceWriter service = _app.OnlineDevice.CreateService(2L, usCmd);

			if (X509EncryptionInfo != null)
			{
				X509EncryptionInfo.AddEncryptionTags(service);
			}

			if (_bBootProject)
			{
				IComplexNodeWriter deviceManagerInstance =
					service.AddComplexTag(129);

				// TAG: dm app id
				IDataNodeWriter deviceManagerInfo = deviceManagerInstance.AddDataTag(
					17,
					ContentAlignment.Align40);
				deviceManagerInfo.Write(_app.ApplicationSessionId);

				// write the license information
				if (X509EncryptionInfo != null)
				{
					deviceManagerInstance.AddDataTag(9,
						ContentAlignment.Align40).Write(_nSequenceNumber);
				}
				else if (EncryptionInfo != null)
				{
					IDataNodeWriter applicationLicense = 
						service.AddDataTag(8,
						ContentAlignment.Align40);
					applicationLicense.Write(EncryptionInfo._FirmCode);
					applicationLicense.Write(EncryptionInfo._ProductCode);
					applicationLicense.Write(EncryptionInfo._EncryptionCode);
					applicationLicense.Write(EncryptionInfo._CRC);
					applicationLicense.Write(EncryptionInfo._EncryptedKey);
				}
			}
			else
			{
				// Calculate service type information
				if (bContinue)
				{
					// _usFlags is a field, so the continuation bit stays set for every later frame
					// of this command, and each continuation increments _nSequenceNumber before it
					// is written.
					_nSequenceNumber++;
					_usFlags |= 0x0001;
				}

				// TAG: app id + flags
				IDataNodeWriter applicationInfo = 
					service.AddDataTag(0, ContentAlignment.Align40);
				applicationInfo.Write((uint)_app.ApplicationSessionId);
				applicationInfo.Write(_usFlags);
				applicationInfo.Write((ushort)0);

				if (!bContinue)
				{
					applicationInfo.Write(dli.CodeId.ToByteArray());
					applicationInfo.Write(dli.DataId.ToByteArray());
					if (X509EncryptionInfo != null && X509EncryptionInfo.CertForSigning != null)
					{
						service.AddDataTag(9,
							ContentAlignment.Align40).Write(_nSequenceNumber);
					}
					else if (EncryptionInfo != null)
					{
						IDataNodeWriter applicationLicense = 
							service.AddDataTag(8,
							ContentAlignment.Align40);
						applicationLicense.Write(EncryptionInfo._FirmCode);
						applicationLicense.Write(EncryptionInfo._ProductCode);
						applicationLicense.Write(EncryptionInfo._EncryptionCode);
						applicationLicense.Write(EncryptionInfo._CRC);
						applicationLicense.Write(EncryptionInfo._EncryptedKey);
					}
					if (_bOnlineChange)	// no addons for FullDownload
					{
						AppendLicensedSoftwareMetrics(service, _app.ApplicationGuid);
					}
				}
				else if (X509EncryptionInfo != null && X509EncryptionInfo.CertForSigning != null)
				{
					service.AddDataTag(9,
						ContentAlignment.Align40).Write(_nSequenceNumber);
				}
			}

			return service;
		}

		/// <summary>
		/// Appends all available metrics that can be calculated during IEC download.
		/// </summary>
		/// <param name="service">ExecuteDownload service</param>
		/// <param name="appGuid">The guid of the online application</param>
		internal static void AppendLicensedSoftwareMetrics(ITaggedServiceWriter service, Guid appGuid)
		{
			IEnumerable<ILicensedSoftwareMetricCheckableDuringDownloadProvider> availableProviders =
				APEnvironment.CreateLicensedSoftwareMetricProviders();
			// The complex is added even when no metric qualifies. Only nonzero metrics from
			// providers that pass the key-flag check are written, sorted by ProductCode, each as
			// tags 32, 33 and 34.
			IComplexNodeWriter nodeLicensedSoftwareMetric = service.AddComplexTag(162);
			// Sort out the empty values:
			List<ILicensedSoftwareMetricCheckableDuringDownload> nonEmptyMetrics = new List<ILicensedSoftwareMetricCheckableDuringDownload>();
			foreach (ILicensedSoftwareMetricCheckableDuringDownloadProvider p in availableProviders)
			{
				// Indexing [0] requires every provider type to carry a TypeGuidAttribute, whose
				// Guid is what the key flag is checked against.
				bool existsKeyFlag = CodeAccessSecurity.CheckKeyFlagForType(((TypeGuidAttribute)p.GetType().GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid,
					"LicensedCodeExclusionFilter");
				if (existsKeyFlag == false)
					continue;
				ILicensedSoftwareMetricCheckableDuringDownload metric = p.GetMetricForApplication(APEnvironment.Engine.Projects.PrimaryProject.Handle, appGuid);
				if (metric.Value == default(Int64))
					continue;
				nonEmptyMetrics.Add(metric);
			}
			// Write the metric to the service:
			foreach (ILicensedSoftwareMetricCheckableDuringDownload metric in
				from m in nonEmptyMetrics
				orderby m.ProductCode
				select m)
			{
				nodeLicensedSoftwareMetric.AddDataTag(32,
					ContentAlignment.Align40).Write(metric.ProductCode);

				nodeLicensedSoftwareMetric.AddDataTag(33,
					ContentAlignment.Align40).Write(metric.Value);

				nodeLicensedSoftwareMetric.AddDataTag(34,
					ContentAlignment.Align40).Write(metric.ConversionFactor);
			}
		}

		/// <summary>
		/// Copies the source stream into as many tag 106 chunks as fit, each holding the chunk
		/// length, the chunk's offset in the stream and the bytes. With 10000 bytes left and 4000
		/// available in a new tag, 3992 bytes go in, since 8 are held back. An EndOfBufferException
		/// when adding a tag returns false, with nSent pointing at the first unsent byte.
		/// </summary>
		protected bool AddDownloadStream(ITaggedServiceWriter service, DownloadState state, BinaryWriter binwriter)
		{
			// A frame with no free bytes returns false at once, so BuildService sends it before
			// any tag is tried.
			if (service.AvailableBytes == 0)
				return false;

			CompactDownloadStreamState unitState = state.State as CompactDownloadStreamState;
			if (unitState == null)
			{
				unitState = new CompactDownloadStreamState();
				state.State = unitState;
				// no reset as this function handles only one tag at once
			}
			int nLeft = unitState.nSent;
			while (nLeft < binwriter.BaseStream.Length)
			{
				try
				{
					IDataNodeWriter bin = service.AddDataTag(
						106,
						ContentAlignment.Align40)
					;
					// now fill the tag with as many bytes as needed to fill the tag....
					int nData = Math.Min(bin.AvailableBytes - 8, (int)binwriter.BaseStream.Length - nLeft); // for tag & chunksize
					byte[] data = new byte[nData];
					binwriter.BaseStream.Position = nLeft;
					binwriter.BaseStream.Read(data, 0, nData);
					bin.Write(nData);
					bin.Write(nLeft);
					bin.Write(data, 0, nData);

					nLeft += nData;
					unitState.nSent = nLeft;
				}
				catch (EndOfBufferException)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The table of contents must fit into one frame: a second call for the same task finds
		/// State set and throws with CHCMessagesize instead of resuming. It writes the area count,
		/// the value 1, the POU count (0 for hex files), the external reference count and the code
		/// and data IDs. Then come size, index and flags of each area, followed by one checksum per
		/// area, 0 when the area type carries none.
		/// </summary>
		protected bool AddToc(ITaggedServiceWriter service, DownloadState state,
			IDownloadInfo dli, bool bForHexFile)
		{
			if (state.State != null)
				OnlineUtility.ThrowResultException(ERROR.CHCMessagesize);
			state.State = new object();

			try
			{
				IDataNodeWriter TOCInfoTag = service.AddDataTag(
					1,
					ContentAlignment.Align40)
				;
				TOCInfoTag.Write((short)dli.Areas.Length);
				TOCInfoTag.Write((short)1);				// aMultiplex Number
				// The link list of pous is required by the runtime system instead of a version >= 0x00030FFF r3736.
				int nPous = dli.CodePieces.Length;
				if (bForHexFile)
					nPous = 0;
				TOCInfoTag.Write(nPous);
				TOCInfoTag.Write(dli.ExternalReferences.Length);
				TOCInfoTag.Write(dli.CodeId.ToByteArray());
				TOCInfoTag.Write(dli.DataId.ToByteArray());

				foreach (IArea area in dli.Areas)
				{
					TOCInfoTag.Write(area.Size);
					TOCInfoTag.Write((ushort)area.Index);
					TOCInfoTag.Write((ushort)area.Flags);
				}

				foreach (IArea area in dli.Areas)
				{
					if (area is IArea2)
						TOCInfoTag.Write(((IArea2)area).Checksum);
					else if (area is IPersistentArea)
						TOCInfoTag.Write(((IPersistentArea)area).Checksum);
					else
						TOCInfoTag.Write((UInt32)0);
				}
			}
			catch (EndOfBufferException)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Writes each code piece as complex 160 inside complex 130, with address tag 33 from
		/// AddPouInfo and code tag 34. A piece too large for the frame is split: the chunk written
		/// is kept, nCodeSent records the progress, and false is returned so the next frame
		/// continues at the matching target address. Parent and NodeToDelete point at the current
		/// piece node while it is unfinished, so BuildService removes it if the frame fills before
		/// its code is written.
		/// </summary>
		protected bool AddPous(ITaggedServiceWriter service, DownloadState state, ICodePiece[] codepieces, out int nCodeBytesSent)
		{
			int nSent;
			nCodeBytesSent = 0;
			if (service.AvailableBytes == 0)
				return false;

			IComplexNodeWriter PouStreamNode = service.AddComplexTag(130);
			AddPouState pouState = state.State as AddPouState;
			if (pouState == null)
			{
				pouState = new AddPouState();
				state.State = pouState;
				// no reset as this function handles only one tag at once
			}

			while (pouState.nPouIndex < codepieces.Length)
			{
				ICodePiece Pou = codepieces[pouState.nPouIndex];
				if (PouStreamNode.AvailableBytes == 0)
					return false;

				try
				{
					IComplexNodeWriter CurrentPouNode = PouStreamNode.AddComplexTag(160);
					state.Parent = PouStreamNode;
					state.NodeToDelete = PouStreamNode.Count - 1;

					// Fewer than 12 free bytes cannot hold the address tag, so the empty piece
					// node is dropped and retried in the next frame.
					if (CurrentPouNode.AvailableBytes < 12)
						return false;
					AddPouInfo(CurrentPouNode, Pou, pouState.nCodeSent);

					if (CurrentPouNode.AvailableBytes == 0)
						return false;
					if (SendCode(Pou))
					{
						IDataNodeWriter code = CurrentPouNode.AddDataTag(34,
							ContentAlignment.Align40);
						if (code.AvailableBytes == 0)
							return false;
							// Encrypt chunks that are not padded parts, up to 15 bytes maximum are escaped from being encrypted
						nSent = Math.Min(code.AvailableBytes - sizeof(int), GetCodeLength(Pou) - pouState.nCodeSent);
						code.Write(nSent);
						if (EncryptionInfo != null)
						{
							// With dongle encryption only whole 16-byte blocks are encrypted: a
							// 37-byte chunk has its first 32 bytes encrypted and its last 5 sent
							// plain, and a chunk under 16 bytes goes out unencrypted.
							int nLength = nSent;
							int nOffset = nLength % 16;
							nLength -= nOffset;
							if (nLength >= 16)
							{
								byte[] encrBytes = new byte[nSent];
								byte[] sendBytes = new byte[nLength];
								Array.Copy(Pou.Code, pouState.nCodeSent, encrBytes, 0, nSent);
								Array.Copy(encrBytes, sendBytes, nLength);
								CodeMeterDongle.EncryptAES(sendBytes, EncryptionInfo._Key, EncryptionInfo._InitVector);
								Array.Copy(sendBytes, encrBytes, nLength);

								code.Write(encrBytes, 0, nSent);
							}
							else
							{
								code.Write(Pou.Code, pouState.nCodeSent, nSent);
							}
						}
						else
						{
							code.Write(Pou.Code, pouState.nCodeSent, nSent);
						}
						code.AlignWithFillByte(0);

						// The chunk is complete, so Parent is cleared to keep BuildService from
						// removing this node when the frame is closed.
						state.Parent = null;
						pouState.nCodeSent += nSent;
						nCodeBytesSent += nSent;
						// More code remains in this piece, so the method stops with nPouIndex
						// unchanged, and the next frame resumes with the same piece.
						if (pouState.nCodeSent < GetCodeLength(Pou))
						{
							return false;
						}
						pouState.nCodeSent = 0;
					}
				}
				catch (EndOfBufferException)
				{
					return false;
				}

				++pouState.nPouIndex;
			}
			return true;
		}

		/// <summary>
		/// Does nothing for runtimes older than RTS_VERSION_3570, without a provider, or with no
		/// modules. Each module entry repeats file name (tag 4), component (7), type (5), library
		/// identifier (6, library modules only) and command (1), then a code chunk in tag 2. A
		/// module larger than one frame is sent with Create and its first chunk, then Append with
		/// later chunks. After the last byte, the same module is written once more with Load and
		/// the index advances.
		/// </summary>
		protected bool AddDynamicModules(ITaggedServiceWriter service, DownloadState state, out int nCodeBytesSent)
		{
			nCodeBytesSent = 0;
			if (_app.GetRuntimeVersion() < Constants.RTS_VERSION_3570)
				return true;

			AddDynamicModuleState moduleState = state.State as AddDynamicModuleState;
			if (moduleState == null)
			{
				moduleState = new AddDynamicModuleState();
				state.State = moduleState;

				IDynamicModuleProvider provider = APEnvironment.TryCreateDynamicModuleProvider();
				if (provider == null)
					return true;

				moduleState.DynamicModules = provider.GetDynamicModules(_app.ApplicationGuid);

				// The empty-list check runs only on the first call, when the state is created;
				// later calls use the stored array.
				if (moduleState.DynamicModules.Length < 1)
					return true;
			}

			// now fill the modules into the service as long as space is available
			IComplexNodeWriter dynamicModuleNode = service.AddComplexTag(176);
			while (moduleState.nModuleIndex < moduleState.DynamicModules.Length)
			{
				try
				{
					IDynamicModule module = moduleState.DynamicModules[moduleState.nModuleIndex];
					if (module == null)
					{
						++moduleState.nModuleIndex;
						continue;
					}

					// the filename without path to create on the target, empty = current directory
					string stDynamicFilename = module.Filename;

					// the comp name
					string stComponentName = module.ComponentName;

					// now create the tag with the filename and maybe parts of the file content
					// dynamicmodule comes as tag 4
					IDataNodeWriter dataTag = dynamicModuleNode.AddDataTag(
						4,
						ContentAlignment.Align40);
					dataTag.Write(stDynamicFilename, Encoding.ASCII);
					dataTag.AlignWithFillByte(0);

					// component name comes as tag 7
					IDataNodeWriter componentTag = dynamicModuleNode.AddDataTag(
						7,
						ContentAlignment.Align40);
					componentTag.Write(stComponentName, Encoding.ASCII);
					componentTag.AlignWithFillByte(0);

					// target type (shared library, target install file etc) comes as tag 5
					IDataNodeWriter targetTypeTag = dynamicModuleNode.AddDataTag(
						5,
						ContentAlignment.Align40);
					DynamicModuleType dynamicType = module.IsLibraryObject
							? DynamicModuleType.LibraryModule : DynamicModuleType.SourceModule;
					targetTypeTag.Write((byte)dynamicType);
					targetTypeTag.AlignWithFillByte(0);

					// Write the librarys versions string for the runtime to determine if it should reload the source
					// comes as tag 6
					if (module.IsLibraryObject)
					{
						IDataNodeWriter targetTag = dynamicModuleNode.AddDataTag(
							6,
							ContentAlignment.Align40);
						targetTag.Write(module.LibraryIdentifier, Encoding.ASCII);
						targetTag.AlignWithFillByte(0);
					}

					// the command tag
					IDataNodeWriter commandTag = dynamicModuleNode.AddDataTag(
						1,
						ContentAlignment.Align40);
					DynamicModuleCommand commandValue = DynamicModuleCommand.Append;
					// Boot projects always send Create and move on without any code bytes, because
					// the continue below applies to them too.
					if ((moduleState.nCodeSent == 0) || (_bBootProject))
					{
						// only when writing at least one byte, if len==0, its just a request to load
						commandValue = DynamicModuleCommand.Create;
					}
					else if (moduleState.bSendLoadCmd)
					{
						// if we have written the last byte, now send the load command
						commandValue = DynamicModuleCommand.Load;
					}
					commandTag.Write((byte)commandValue);
					commandTag.AlignWithFillByte(0);
					// if the load command was sent, get new module if available...
					if ((moduleState.bSendLoadCmd) || (_bBootProject))
					{
						moduleState.nCodeSent = 0;
						moduleState.bSendLoadCmd = false;
						++moduleState.nModuleIndex;
						continue;
					}


					// GetDynamicObject is called again on every pass, once per chunk of the
					// module.
					byte[] moduleBytes = module.GetDynamicObject();

					// now fill the other bytes of the module into the next frame...
					IDataNodeWriter codeTag = dynamicModuleNode.AddDataTag(
						2,
						ContentAlignment.Align40);
					int nSent = Math.Min(codeTag.AvailableBytes - sizeof(int),
						moduleBytes.Length - moduleState.nCodeSent);
					byte[] chunk = new byte[nSent];
					Array.Copy(moduleBytes, moduleState.nCodeSent, chunk, 0, nSent);
					codeTag.Write(nSent);
					codeTag.Write(chunk, 0, nSent);
					codeTag.AlignWithFillByte(0);
					// Example: a 10000-byte module with 6000 bytes free in the tag sends 5996
					// bytes and returns false. The next frame appends the rest and sets
					// bSendLoadCmd, and the loop then writes the Load entry for the same module.
					moduleState.nCodeSent += nSent;
					nCodeBytesSent += nSent;
					// stop if the module is NOT(!) completely downloaded, download will continue
					// after the service was sent and aknowledged by the runtime...
					if (moduleState.nCodeSent < moduleBytes.Length)
					{
						return false;
					}
					else if (moduleState.nCodeSent == moduleBytes.Length)
						// last byte just written, prepare for load-command
						moduleState.bSendLoadCmd = true;
				}
				catch (EndOfBufferException)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Code bytes are skipped only for a boot project whose piece has no Code array; such
		/// pieces get an address tag with their length instead.
		/// </summary>
		protected bool SendCode(ICodePiece code)
		{
			return (!_bBootProject || code.Code != null);
		}

		/// <summary>
		/// Returns the project info object's Version as text, or null when the object or value is
		/// missing or is not an IVersion.
		/// </summary>
		internal static string GetLibraryVersion(int nProjectHandle)
		{
			IProjectInfoObject infoObject = GetProjectInfoObject(nProjectHandle);
			Object valueVersion = infoObject != null ? infoObject.GetValue("Version") as IVersion : null;
			if (valueVersion == null)
				return null;
			return valueVersion.ToString();
		}

		/// <summary>
		/// Any failure while looking up the project info object yields null.
		/// </summary>
		private static IProjectInfoObject GetProjectInfoObject(int nProjectHandle)
		{
			try
			{
				if (APEnvironment.ObjectMgr.ExistsObject(nProjectHandle, GUID_PROJECTINFOOBJECT))
				{
					IMetaObject pProjectInfoObject = APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle,
						GUID_PROJECTINFOOBJECT);
					Debug.Assert(pProjectInfoObject != null);
					return pProjectInfoObject.Object as IProjectInfoObject;
				}
			}
			catch
			{
			}
			return null;
		}

		public static bool ParseDisplayName(string stDisplayName, out string stTitle, out string version, out string stCompany)
		{
			Debug.Assert(stDisplayName != null);
			int i = 0;
			LStringBuilder sbTitle = new LStringBuilder();
			LStringBuilder sbVersion = new LStringBuilder();
			LStringBuilder sbCompany = new LStringBuilder();

			while (i < stDisplayName.Length && stDisplayName[i] != ',')
			{
				sbTitle.Append(stDisplayName[i]);
				i++;
			}
			while (++i < stDisplayName.Length && stDisplayName[i] != '(')
				sbVersion.Append(stDisplayName[i]);
			while (++i < stDisplayName.Length && stDisplayName[i] != ')')
				sbCompany.Append(stDisplayName[i]);
			try
			{
				stTitle = sbTitle.ToString();
				version = sbVersion.ToString();
				stCompany = sbCompany.ToString();
				return stTitle.Trim().Length > 0;
			}
			catch
			{
				stTitle = null;
				version = null;
				stCompany = null;
				return false;
			}
		}

		/// <summary>
		/// Walks the ordinary external references and then the system application references with
		/// one index, inside complex 133. Ordinary references get tag 80 with location and name.
		/// Both kinds get complex 128 holding tag 1 (location, CRC, index in its own list, packed
		/// library version) and a name tag, 2 for ordinary and 3 for system references.
		/// EvaluateReply maps reply indices back to names through the same two lists.
		/// </summary>
		protected bool AddExternalFuncs(ITaggedServiceWriter service, DownloadState state, IDownloadInfo dli)
		{
			if (service.AvailableBytes == 0)
				return false;

			IComplexNodeWriter externalRefs;
			int nRemovalIndex;

			ExtRefsState extRefsState = state.State as ExtRefsState;
			if (extRefsState == null)
			{
				extRefsState = new ExtRefsState();
				state.State = extRefsState;

				state.Parent = null;
				state.NodeToDelete = -1;
			}

			try
			{
				externalRefs = service.AddComplexTag(133);

				IExternalReference[] externalRef = dli.ExternalReferences;
				IExternalReference[] systemApp = new IExternalReference[0];

				if (dli is IDownloadInfo3)
					systemApp = (dli as IDownloadInfo3).SystemApplicationReferences;

				while (extRefsState.nIndex < externalRef.Length + systemApp.Length)
				{
					IExternalReference extRef = null;
					bool get_sysapp = false;
					if (extRefsState.nIndex < externalRef.Length)
					{
						extRef = externalRef[extRefsState.nIndex];
					}
					else
					{
						get_sysapp = true;
						extRef = systemApp[extRefsState.nIndex - externalRef.Length];
					}

					// Nodes added for the current reference are removed if anything fails, so a
					// reference is either fully present in a frame or retried in the next one;
					// exceptions other than EndOfBufferException are rethrown after this cleanup.
					nRemovalIndex = externalRefs.Count;
					try
					{
						if (get_sysapp != true)
						{
							// tag: ExtRefSegmentInfoTag
							IDataNodeWriter extRefSegmentInfoTag = externalRefs.AddDataTag(
								80, ContentAlignment.Align42);
							extRefSegmentInfoTag.Write((short)extRef.PointerLocation.Area);
							extRefSegmentInfoTag.Write(extRef.PointerLocation.Offset);
							extRefSegmentInfoTag.Write(0);
							extRefSegmentInfoTag.Write(extRef.Name, Encoding.ASCII);
							extRefSegmentInfoTag.AlignWithFillByte(0);
						}

						IComplexNodeWriter nodeExternalReference = externalRefs.AddComplexTag(128);

						// tag: aDnInfoPointerLocationTag
						IDataNodeWriter dnInfoPointerLocationTag = nodeExternalReference.AddDataTag(
							1,
							ContentAlignment.Align42);
						dnInfoPointerLocationTag.Write((short)extRef.PointerLocation.Area);
						dnInfoPointerLocationTag.Write(extRef.PointerLocation.Offset);

						// tag: aDnInfoTag
						IExternalReference2 extRef2 = extRef as IExternalReference2;
						if (extRef2 != null)
						{
							uint extRefChecksum = extRef2.CRC;
							dnInfoPointerLocationTag.Write(extRefChecksum);
							if (get_sysapp)
							{
								dnInfoPointerLocationTag.Write(extRefsState.nIndex - externalRef.Length);
							}
							else
							{
								dnInfoPointerLocationTag.Write(extRefsState.nIndex);
							}
							uint hexVersion = 0;
							string stTitle;
							string version;
							string stCompany;
							ParseDisplayName(extRef2.Signature.LibraryPath, out stTitle, out version, out stCompany);
							if (version != null && version != "")
							{
								try
								{
									// An OEM may supply a wrong format, will be converted into zero then
									// Version 4 numbers, each truncated to one byte
									Version v = new Version(version);
									byte major = (byte)v.Major;
									byte minor = (byte)v.Minor;
									byte build = (byte)v.Build;
									byte revision = (byte)v.Revision;
									hexVersion = ((uint)major << 24) | ((uint)minor << 16) | ((uint)build << 8) | (uint)revision;
								}
								catch
								{
									hexVersion = 0;
								}
							}
							dnInfoPointerLocationTag.Write(hexVersion);
						}
						else
						{
							// References without IExternalReference2 carry a zero CRC and their
							// combined index, with no version value.
							dnInfoPointerLocationTag.Write((uint)0);
							dnInfoPointerLocationTag.Write(extRefsState.nIndex);
						}

						IDataNodeWriter extRefName = null;
						if (get_sysapp)
						{
							extRefName = nodeExternalReference.AddDataTag(
								3, ContentAlignment.Align42);
						}
						else
						{
							extRefName = nodeExternalReference.AddDataTag(
								2, ContentAlignment.Align42);
						}
						extRefName.Write(extRef.Name, Encoding.ASCII);
						extRefName.AlignWithFillByte(0);
					}
					catch (Exception ex)
					{
						// remove last complete nodes
						while (externalRefs.Count > nRemovalIndex)
							externalRefs.RemoveAt(nRemovalIndex);

						if (ex.GetType() == typeof(EndOfBufferException))
							return false;
						else
							throw;
					}
					++extRefsState.nIndex;
				}
			}
			catch (EndOfBufferException)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Overload without a command; 0 means the current time is always the time stamp.
		/// </summary>
		protected bool AddApplicationInfo(ITaggedServiceWriter service, DownloadState state, IDownloadInfo dli)
		{
			return AddApplicationInfo(service, state, dli, 0);
		}

		/// <summary>
		/// Writes complex 135 with project name (1), version (2), author (4), description (5),
		/// profile (6), time stamp (3) and compiler version (8), in that order. nNextInfoTask
		/// records the next tag and free space is checked before each one, so the method stops
		/// between tags, never inside one. It resumes in a new complex in the next frame. Version,
		/// author and description come from the application info object first, then from the
		/// project info object, else empty.
		/// </summary>
		protected bool AddApplicationInfo(ITaggedServiceWriter service, DownloadState state, IDownloadInfo dli, ushort usCmd)
		{
			if (service.AvailableBytes == 0)
				return false;

			IComplexNodeWriter applInfo;

			ApplicationInfoState applInfoState = state.State as ApplicationInfoState;
			if (applInfoState == null)
			{
				applInfoState = new ApplicationInfoState();
				state.State = applInfoState;

				state.Parent = null;
				state.NodeToDelete = -1;
			}

			// required
			string stProject = null;
			// optional
			string stVersion = null;
			// optional
			string stAuthor = null;
			// optional
			string stDescription = null;
			// used always, perhaps empty
			string stProfile = APEnvironment.ProfileName;
			// seconds since 1970
			DateTime tStart = new DateTime(1970, 1, 1);
			// Seconds since 1970 UTC; for commands 35 and 5 the last modification time replaces it
			// when a provider exists and that time is after 1970.
			uint uiTimeStamp = (uint)(DateTime.UtcNow - tStart).TotalSeconds;
			string stCompiler = APEnvironment.CompilerVersionMgr.CompilerVersionToUse().ToString();

			// Fetch the last modification time stamp in case of a boot project creation or download
			if ((usCmd == 35) || (usCmd == 5))
			{
				try
				{
					IOnlineCodeStateProvider2 codeStateProvider = APEnvironment.TryCreateOnlineCodeStateProvider();
					if (codeStateProvider != null)
					{
						DateTime t = codeStateProvider.GetLastModificationTime().ToUniversalTime();
						if (t > tStart)
							uiTimeStamp = (uint)(t - tStart).TotalSeconds;
					}
				}
				catch
				{
				}
			}

			// get infos
			if (APEnvironment.Engine.Projects.PrimaryProject != null)
			{
				if (APEnvironment.Engine.OEMCustomization.HasValue("Online", "ProjectNameIDE"))
				{
					// OEM-Customized name:
					stProject = APEnvironment.Engine.OEMCustomization.GetStringValue("Online", "ProjectNameIDE");
				}
				else
				{
					// Filename without path:
					stProject = Path.GetFileNameWithoutExtension(
						APEnvironment.Engine.Projects.PrimaryProject.Path);
				}

				// Required:
				if (applInfoState.nNextInfoTask == 0)
				{
					// The project name is required, so its tag plus 4 bytes must fit before
					// anything is written.
					if (service.AvailableBytes < GetAlignedTagAndStringLength(stProject) + 4)
						return false;
				}

				// Attributes from info object
				IApplicationInfoObjectProperty info = null;
				if (APEnvironment.ObjectMgr.ExistsObject(
					APEnvironment.Engine.Projects.PrimaryProject.Handle,
					_app.ApplicationGuid))
				{
					info = APEnvironment.ObjectMgr.
						GetMetaObjectStub(APEnvironment.Engine.Projects.PrimaryProject.Handle,
							_app.ApplicationGuid).GetProperty(
							GUID_APPLICATIONINFOOBJECTPROPERTY)
						as IApplicationInfoObjectProperty;
				}

				// Attributes from info object
				IProjectInfoObject pro = GetProjectInfoObject(
					APEnvironment.Engine.Projects.PrimaryProject.Handle);

				// optional
				if (info != null)
				{
					if (info.ContainsValue("Version"))
						stVersion = info.GetValue("Version") as string;

					if (info.ContainsValue("Author"))
						stAuthor = info.GetValue("Author") as string;

					if (info.ContainsValue("Description"))
						stDescription = info.GetValue("Description") as string;
				}

				// optional
				if (stVersion == null && pro != null && pro.ContainsValue("Version"))
				{
					IVersion version = pro.GetValue("Version") as IVersion;
					if (version != null)
						stVersion = ((Object)version).ToString();
				}

				if (stAuthor == null && pro != null && pro.ContainsValue("Author"))
					stAuthor = pro.GetValue("Author") as string;

				if (stDescription == null && pro != null && pro.ContainsValue("Description"))
					stDescription = pro.GetValue("Description") as string;

				if (stVersion == null)
					stVersion = string.Empty;
				if (stAuthor == null)
					stAuthor = string.Empty;
				if (stDescription == null)
					stDescription = string.Empty;
			}

			try
			{
				applInfo = service.AddComplexTag(135);

				if (applInfoState.nNextInfoTask == 0)
				{
					IDataNodeWriter tag = applInfo.AddDataTag(
						1, ContentAlignment.Align42);
					tag.Write(stProject, Encoding.ASCII);
					tag.AlignWithFillByte(0);
					++applInfoState.nNextInfoTask;
					if (service.AvailableBytes < GetAlignedTagAndStringLength(stVersion))
						return false;
				}
				if (applInfoState.nNextInfoTask == 1)
				{
					IDataNodeWriter tag = applInfo.AddDataTag(
						2, ContentAlignment.Align42);
					tag.Write(stVersion, Encoding.ASCII);
					tag.AlignWithFillByte(0);
					++applInfoState.nNextInfoTask;

					if (service.AvailableBytes < GetAlignedTagAndStringLength(stAuthor))
						return false;
				}
				if (applInfoState.nNextInfoTask == 2)
				{
					IDataNodeWriter tag = applInfo.AddDataTag(
						4, ContentAlignment.Align42);
					tag.Write(stAuthor, Encoding.ASCII);
					tag.AlignWithFillByte(0);
					++applInfoState.nNextInfoTask;

					if (service.AvailableBytes < GetAlignedTagAndStringLength(stDescription))
						return false;
				}

				// Description is the only value allowed to be cut: if it does not fit, it is
				// shortened to the free space minus 10 characters and " (...)" is appended.
				if (applInfoState.nNextInfoTask == 3)
				{
					// Cutting off the DESCRIPTION is allowed
					if (GetAlignedTagAndStringLength(stDescription) > service.AvailableBytes)
						stDescription = stDescription.Substring(0, service.AvailableBytes - 10) + " (...)";

					IDataNodeWriter tag = applInfo.AddDataTag(
						5, ContentAlignment.Align42);
					tag.Write(stDescription, Encoding.ASCII);
					tag.AlignWithFillByte(0);
					++applInfoState.nNextInfoTask;

					if (service.AvailableBytes < GetAlignedTagAndStringLength(stProfile))
						return false;
				}
				if (applInfoState.nNextInfoTask == 4)
				{
					IDataNodeWriter tag = applInfo.AddDataTag(
						6, ContentAlignment.Align42);
					tag.Write(stProfile, Encoding.ASCII);
					tag.AlignWithFillByte(0);
					++applInfoState.nNextInfoTask;

					if (service.AvailableBytes < 8)
						return false;
				}
				if (applInfoState.nNextInfoTask == 5)
				{
					IDataNodeWriter tag = applInfo.AddDataTag(
						3, ContentAlignment.Align40);
					tag.Write(uiTimeStamp);
					tag.AlignWithFillByte(0);
					++applInfoState.nNextInfoTask;

					if (service.AvailableBytes < GetAlignedTagAndStringLength(stCompiler))
						return false;
				}

				if (applInfoState.nNextInfoTask == 6)
				{
					IDataNodeWriter tag = applInfo.AddDataTag(
						8, ContentAlignment.Align42);
					tag.Write(stCompiler, Encoding.ASCII);
					tag.AlignWithFillByte(0);
				}
			}
			catch (EndOfBufferException)
			{
				// normally not possible because it was tested...
				Debug.Assert(false, "Unexpected EndOfBufferException in stage " + applInfoState.nNextInfoTask);
				return false;
			}
			return true;
		}

		/// <summary>
		/// String length plus 2 tag bytes and 1 terminator, rounded up to a multiple of 4: "Proj"
		/// gives 7 and then 8, the empty string gives 4, and null gives 0.
		/// </summary>
		private int GetAlignedTagAndStringLength(string stInput)
		{
			// 2 bytes for tag
			// 1 byte for zero termination
			if (stInput != null)
			{
				int nValue = stInput.Length + 3;
				int nModulo = 4 - (nValue % 4);
				if (nModulo == 4)
					return nValue;
				return nValue + nModulo;
			}
			return 0;
		}

		/// <summary>
		/// Asks each provider in cdtState for tags inside a complex whose id is 137 plus the
		/// provider's vendor id shifted 16 bits left. A new complex starts for the first tag and
		/// after every overflow. On overflow the nodes added in this pass are removed and false is
		/// returned, so the same provider tag is retried in the next frame. Other exceptions are
		/// reported through the message service and end the task as finished; with no providers it
		/// returns true.
		/// </summary>
		protected bool AddCustomDownloadTags(ITaggedServiceWriter service, DownloadState state, IDownloadInfo dli)
		{
			IComplexNodeWriter nodeDeviceInfo = null;
			int nRemovalIndex = 0;

			if (service.AvailableBytes < 4)
				return false;

			CustomDownloadTagState cdtState = state.State as CustomDownloadTagState;

			if (cdtState.ProviderList.Count == 0)
				return true;

			bool bNoMoreItems = false;

			try
			{
				while (cdtState.CurrentProviderIndex != -1)
				{
					if (cdtState.LastSuccessfulTagIndex == -1 || cdtState.EndOfBufferExceptionOccurred)
					{
						// Start a new tag - either the first or the next one after the reset
						cdtState.EndOfBufferExceptionOccurred = false;
						int usTagId = 137 +
							(cdtState.CurrentProvider.VendorSpecificTagID << 16);
						nodeDeviceInfo = service.AddComplexTag(usTagId);
					}
					nRemovalIndex = nodeDeviceInfo.Count;

					if (cdtState.ExistingDownloadTagsRequested
						&& cdtState.LastSuccessfulTagIndex == -1)
					{
						cdtState.SetExistingDownloadTagsToCurrentProvider();
					}

					cdtState.CurrentProvider.GetCustomDownloadTag(nodeDeviceInfo, cdtState.LastSuccessfulTagIndex,
						_app.ApplicationGuid, _bOnlineChange, ref bNoMoreItems);
					cdtState.TagFinished();
					if (bNoMoreItems)
						cdtState.ProviderFinished();
				}
			}
			catch (EndOfBufferException)
			{
				// remove last complete nodes
				if (nodeDeviceInfo != null)
				{
					while (nodeDeviceInfo.Count > nRemovalIndex)
						nodeDeviceInfo.RemoveAt(nRemovalIndex);
				}
				cdtState.EndOfBufferExceptionOccurred = true;
				return false;
			}
			catch (Exception ex)
			{
				APEnvironment.MessageService.Error(Strings.ErrLoadingProviderTags + ' ' + ex.Message, "ErrLoadingProviderTags");
			}

			return true;
		}

		protected bool AddRegisterIecFunctions(ITaggedServiceWriter service, DownloadState state, IDownloadInfo dli)
		{
			IComplexNodeWriter registerIecFuncs = null;
			IDataNodeWriter registerIecFunc;
			int nRemovalIndex = 0;

			if (service.AvailableBytes < 4)
				return false;

			RegisterIecState registerIecFuncState = state.State as RegisterIecState;
			if (registerIecFuncState == null)
			{
				registerIecFuncState = new RegisterIecState();
				state.State = registerIecFuncState;

				state.Parent = null;
				state.NodeToDelete = -1;
			}

			try
			{
				ICompileContext ccComp = APEnvironment.LanguageModelMgr.GetCompileContext(_app.ApplicationGuid);

				if (ccComp == null && APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 3, 0))
					ccComp = APEnvironment.LanguageModelMgr.GetReferenceContextIfAvailable(_app.ApplicationGuid);

				ISignature[] signatures = ccComp.AllSignatures;
				uint uiIFIdx = 0;

				registerIecFuncs = service.AddComplexTag(136);

				while (registerIecFuncState.nNextSignature < signatures.Length)
				{
					if (signatures[registerIecFuncState.nNextSignature].HasAttribute(
						Attributes.RegisterInRuntime.Name))
					{
						ISignature signature
							= signatures[registerIecFuncState.nNextSignature];

						nRemovalIndex = registerIecFuncs.Count;
						registerIecFunc = registerIecFuncs.AddDataTag(
							1,
							ContentAlignment.Align42);

						registerIecFunc.Write(signatures[registerIecFuncState.nNextSignature].FPDataLocation.Area);
						registerIecFunc.Write(signatures[registerIecFuncState.nNextSignature].FPDataLocation.Offset);

						uint checksum = 0;
						try
						{
							checksum = uint.Parse(signatures[registerIecFuncState.nNextSignature].
								GetAttributeValue(CompileAttributes.ATTRIBUTE_SIGNATURE_CRC));
						}
						catch
						{
						}
						registerIecFunc.Write(checksum); // signature CRC
						registerIecFunc.Write(uiIFIdx++);// runtime function index

						// tag for version number of the library, all others find the dummy value zero initialized in the infodata
						uint hexVersion = 0;
						string project;
						string version;
						string stCompany;
						ParseDisplayName(signatures[registerIecFuncState.nNextSignature].LibraryPath, out project, out version, out stCompany);
						if (!String.IsNullOrEmpty(version))
						{
							try
							{
								// An OEM may supply a wrong format, will be converted into zero then
								// Version 4 numbers, each truncated to one byte
								Version v = new Version(version);
								byte major = (byte)v.Major;
								byte minor = (byte)v.Minor;
								byte build = (byte)v.Build;
								byte revision = (byte)v.Revision;
								hexVersion = ((uint)major << 24) | ((uint)minor << 16) | ((uint)build << 8) | (uint)revision;
							}
							catch
							{
								hexVersion = 0;
							}
						}
						registerIecFunc.Write(hexVersion);

						string stExportName = signatures[registerIecFuncState.nNextSignature].OrgName;

						if (signatures[registerIecFuncState.nNextSignature].HasAttribute(CompileAttributes.ATTRIBUTE_EXTERNAL_NAME)
							&& APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 12, 0))
						{
							stExportName = signatures[registerIecFuncState.nNextSignature].GetAttributeValue(CompileAttributes.ATTRIBUTE_EXTERNAL_NAME);
						}

						if (!string.IsNullOrEmpty(signatures[registerIecFuncState.nNextSignature].LibraryPath))
							stExportName = signatures[registerIecFuncState.nNextSignature].LibraryPath +
								"." + stExportName;

						registerIecFunc = registerIecFuncs.AddDataTag(
							2,
							ContentAlignment.Align42);
						registerIecFunc.Write(stExportName, Encoding.ASCII);
						registerIecFunc.AlignWithFillByte((byte)0);
					}
					++registerIecFuncState.nNextSignature;
				}
			}
			catch (EndOfBufferException)
			{
				// remove last completely created nodes
				while (registerIecFuncs.Count > nRemovalIndex)
					registerIecFuncs.RemoveAt(nRemovalIndex);

				// The partly written signature is written again in the next frame.
				return false;
			}
			return true;
		}

		/// <summary>
		/// Writes complex 134 directly into the service, holding the locations from the download
		/// info, the control flag word, the programming system, compiler and target versions, and
		/// an empty license tag for X509. With null download info only the version and license tags
		/// are written. Parent and NodeToDelete point at this node, so BuildService removes it if
		/// it does not fit and retries it in a fresh frame.
		/// </summary>
		protected bool AddFinishNode(ITaggedServiceWriter service, DownloadState state, IDownloadInfo dli)
		{
			if (service.AvailableBytes < 4)
				return false;

			// The finish node goes directly into the service and will removed always from there
			// when the command is a NOT the last one in the service
			try
			{
				IComplexNodeWriter finishNode = service.AddComplexTag(134);
				state.Parent = service;
				state.NodeToDelete = service.Count - 1;

				if (dli != null)
				{
					if (dli is IDownloadInfo7)
					{
						if ((dli as IDownloadInfo7).OnlineChangeConcurrentBefore != null)
						{
							IDataNodeWriter targetTag = finishNode.AddDataTag(
								108,
								ContentAlignment.Align42);
							targetTag.Write((short)(dli as IDownloadInfo7).OnlineChangeConcurrentBefore.Area);
							targetTag.Write((dli as IDownloadInfo7).OnlineChangeConcurrentBefore.Offset);
						}
						if ((dli as IDownloadInfo7).OnlineChangeConcurrentAfter != null)
						{
							IDataNodeWriter targetTag = finishNode.AddDataTag(
								112,
								ContentAlignment.Align42);
							targetTag.Write((short)(dli as IDownloadInfo7).OnlineChangeConcurrentAfter.Area);
							targetTag.Write((dli as IDownloadInfo7).OnlineChangeConcurrentAfter.Offset);
						}
					}
					if (dli is IDownloadInfo5)
					{
						if ((dli as IDownloadInfo5).OnlineChange1Concurrent != null)
						{
							IDataNodeWriter targetTag = finishNode.AddDataTag(
								108,
								ContentAlignment.Align42);
							targetTag.Write((dli as IDownloadInfo5).OnlineChange1Concurrent.Area);
							targetTag.Write((dli as IDownloadInfo5).OnlineChange1Concurrent.Offset);
						}
						if ((dli as IDownloadInfo5).OnlineChange2Repeatable != null)
						{
							IDataNodeWriter targetTag = finishNode.AddDataTag(
								109,
								ContentAlignment.Align42);
							targetTag.Write((dli as IDownloadInfo5).OnlineChange2Repeatable.Area);
							targetTag.Write((dli as IDownloadInfo5).OnlineChange2Repeatable.Offset);
						}
					}
					IDataNodeWriter codeInitLocationTag = finishNode.AddDataTag(
						96,
						ContentAlignment.Align42);
					codeInitLocationTag.Write(dli.CodeInitLocation.Area);
					codeInitLocationTag.Write(dli.CodeInitLocation.Offset);
					IDataNodeWriter globalInitPointerLocationTag = finishNode.AddDataTag(
						97,
						ContentAlignment.Align42);
					globalInitPointerLocationTag.Write((short)dli.GlobalInitPointerLocation.Area);
					globalInitPointerLocationTag.Write(dli.GlobalInitPointerLocation.Offset);
					IDataNodeWriter globalExitPointerLocationTag = finishNode.AddDataTag(
						100,
						ContentAlignment.Align42);
					globalExitPointerLocationTag.Write((short)dli.GlobalExitPointerLocation.Area);
					globalExitPointerLocationTag.Write(dli.GlobalExitPointerLocation.Offset);
					if (dli.DownloadPOUPointerLocation != null)
					{
						IDataNodeWriter downloadPouPointerLocationTag = finishNode.AddDataTag(
							99,
							ContentAlignment.Align42);
						downloadPouPointerLocationTag.Write((short)dli.DownloadPOUPointerLocation.Area);
						downloadPouPointerLocationTag.Write(dli.DownloadPOUPointerLocation.Offset);
					}
					IDataNodeWriter relocCodeLocationTag = finishNode.AddDataTag(
						98,
						ContentAlignment.Align42);
					relocCodeLocationTag.Write((short)dli.RelocCodeLocation.Area);
					relocCodeLocationTag.Write(dli.RelocCodeLocation.Offset);
					if (dli is IDownloadInfo2)
					{
						IDataLocation targetInfoLocation = (dli as IDownloadInfo2).TargetInformationLocation;
						if (targetInfoLocation != null)
						{
							IDataNodeWriter targetInfoLocationTag = finishNode.AddDataTag(
								101,
								ContentAlignment.Align42);
							targetInfoLocationTag.Write((short)targetInfoLocation.Area);
							targetInfoLocationTag.Write(targetInfoLocation.Offset);
						}
					}
					if (dli is IDownloadInfo3)
					{
						IDataLocation funcRefResolutionLocation = (dli as IDownloadInfo3).FunctionReferenceResolutionLocation;
						if (funcRefResolutionLocation != null)
						{
							IDataNodeWriter funcRefResolutionLocationTag = finishNode.AddDataTag(
								105,
								ContentAlignment.Align42);
							funcRefResolutionLocationTag.Write((short)funcRefResolutionLocation.Area);
							funcRefResolutionLocationTag.Write(funcRefResolutionLocation.Offset);
						}
					}
					if (dli is IDownloadInfo4)
					{
						IDataLocation segmentInfoLocation = (dli as IDownloadInfo4).SegmentInfoLocation;
						if (segmentInfoLocation != null)
						{
							IDataNodeWriter segmentInfoLocationTag = finishNode.AddDataTag(
								107,
								ContentAlignment.Align42);
							segmentInfoLocationTag.Write((short)segmentInfoLocation.Area);
							segmentInfoLocationTag.Write(segmentInfoLocation.Offset);
						}
					}
					if (dli is IDownloadInfo6)
					{
						IDataLocation applInfoLocation = (dli as IDownloadInfo6).ApplicationInfoLocation;
						if (applInfoLocation != null)
						{
							IDataNodeWriter applInfoLocationTag = finishNode.AddDataTag(
								111,
								ContentAlignment.Align42);
							applInfoLocationTag.Write((short)applInfoLocation.Area);
							applInfoLocationTag.Write(applInfoLocation.Offset);
						}
					}
					IDownloadInfo7 v7dli = dli as IDownloadInfo7;
					if (v7dli != null)
					{
						IDataLocation codeLocationInfo = v7dli.CodeLocationInfo;
						if (codeLocationInfo != null)
						{
							IDataNodeWriter codeLocationInfoTag = finishNode.AddDataTag(
								113,
								ContentAlignment.Align42);
							codeLocationInfoTag.Write((short)codeLocationInfo.Area);
							codeLocationInfoTag.Write(codeLocationInfo.Offset);
						}
					}
					// The settings for the flags below come from the identification without
					// simulation, while the target version tag further down uses
					// DeviceIdentification.
					IDeviceObject pTargetDevice = OnlineDevice.GetDeviceObjectFromGuid(_app.DeviceGuid);
					IDeviceIdentification deviceIdentification = (pTargetDevice as IDeviceObject5).DeviceIdentificationNoSimulation;
					ITargetSettings currentTarget = APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(deviceIdentification);
					
					// locator value init
					if (LocalTargetSettings.PreservingPersistentVarsLoadingOfflineBootAppSupported.GetBoolValue(currentTarget))
					{
						IDownloadInfo8 v8dli = dli as IDownloadInfo8;
						if (v8dli != null)
						{
							IDataLocation persistentInitOnlyNewVarsLocation = v8dli.PersistentInitOnlyNewVariablesLocation;
							if (persistentInitOnlyNewVarsLocation != null)
							{
								IDataNodeWriter persistentInitOnlyNewVariablesLocationTag = finishNode.AddDataTag(
									116,
									ContentAlignment.Align42);
								persistentInitOnlyNewVariablesLocationTag.Write(persistentInitOnlyNewVarsLocation.Area);
								persistentInitOnlyNewVariablesLocationTag.Write(persistentInitOnlyNewVarsLocation.Offset);
							}
						}
					}
					// The control word uses the ApplicationFlags values: byte addressing sets
					// AF_IOCONFIG_BYTE_ADDRESSING, and bit/word addressing sets
					// AF_IOCONFIG_BIT_WORD_ADDRESSING. The other conditions set
					// AF_KEEP_AT_PARENT_ONLINE_CHANGE,
					// AF_ALLOW_SYMBOLIC_VARIABLE_ACCESS_IN_SYNC_WITH_IEC_TASK and
					// AF_APPLICATION_STOP_PARENT_APPS_ON_EXCEPTION. Byte addressing plus
					// stop-parents gives 0x01020000.
					UInt32 control = 0;
					

					IDataNodeWriter controlValueTag = finishNode.AddDataTag(110,
						ContentAlignment.Align40);

					// allow byte addressing if desired
					if (LocalTargetSettings.ByteAddressing.GetBoolValue(currentTarget))
						control |= 0x00020000;

					// optimized project creation with bit_word addressing
					if (((IMemorySettings3)APEnvironment.LMServiceProvider.PreCompileService.GetPreCompileSet(_app.ApplicationGuid).MemorySettings).BitWordAddressing)
						control |= 0x00040000;

					IChildOnlineApplicationObject childOnlApp = OnlineApplication.GetOnlApplObjectFromGuid(_app.ApplicationGuid) as IChildOnlineApplicationObject;
					if (childOnlApp != null && childOnlApp.KeepApplicationOnParentOnlineChange)
						control |= 0x00080000;

					IDeviceObject15 idodevice = pTargetDevice as IDeviceObject15;
					if (idodevice != null && idodevice.AllowSymbolicVarAccessInSyncWithIecCycle)
						control |= 0x00100000;
					if (_app.StopParentAppsOnException)
						control |= 0x01000000;

					controlValueTag.Write(control);
				}

				IDataNodeWriter progVersionTag = finishNode.AddDataTag(
					102,
					ContentAlignment.Align40);
				progVersionTag.Write(OnlineUtility.GetProgrammingSystemVersion());

				IDataNodeWriter compilerVersionTag = finishNode.AddDataTag(
					115,
					ContentAlignment.Align40);
				compilerVersionTag.Write(OnlineUtility.GetCompilerVersion());
				IDeviceObject pDevice = OnlineDevice.GetDeviceObjectFromGuid(_app.DeviceGuid);
				if (pDevice != null)
				{
					IDeviceIdentification pDi = pDevice.DeviceIdentification;
					uint idVersion = 0;
					try
					{
						idVersion = ConvertHelper.ConvertVersionToNumber(pDi.Version);
					}
					catch
					{
						idVersion = 0;
					}
					// A version that fails to convert gives 0 instead of failing the finish node.
					IDataNodeWriter targetVersionTag = finishNode.AddDataTag(
						103,
						ContentAlignment.Align40);
					targetVersionTag.Write(idVersion);
				}
				if (X509EncryptionInfo != null)
				{
					IDataNodeWriter emptyLicense = finishNode.AddDataTag(
						114,
						ContentAlignment.Align40);
					emptyLicense.Write(0);
				}
			}
			catch (EndOfBufferException)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Adds information about a pou, to access its code
		/// </summary>
		/// <param name="nodePou">The complex service node container for the target address and pou code</param>
		/// <param name="pou">The code object, of which the code and addresses are taken</param>
		/// <param name="nOffset">Shift for the target address part</param>
		protected void AddPouInfo(IComplexNodeWriter nodePou, ICodePiece pou, int nOffset)
		{
			// nOffset shifts the address so each chunk of a split piece lands after the bytes
			// already sent, and boot projects add a zero word; pieces without code send address
			// plus code length instead.
			if (SendCode(pou))
			{
				IDataNodeWriter addr = nodePou.AddDataTag(
					33, ContentAlignment.Align42);
				addr.Write((short)pou.Destination.Area);	// Addr
				addr.Write(pou.Destination.Offset + nOffset);
				if (_bBootProject)
					addr.Write(0);
			}
			else
			{
				IDataNodeWriter pouInfo = nodePou.AddDataTag(
					33, ContentAlignment.Align42);
				pouInfo.Write((short)pou.Destination.Area);	// Addr
				pouInfo.Write(pou.Destination.Offset);	// Addr
				pouInfo.Write(GetCodeLength(pou));		// Codelength
			}
		}

		/// <summary>
		/// Every reply is checked for possible results.
		/// </summary>
		protected void EvaluateReply(IServiceReader reader, IDownloadInfo dli, CustomDownloadTagState cdtState)
		{
			// Reads every top-level reply tag of one frame and merges it into _reply and the
			// result lists; because it runs after each frame, results build up over the whole
			// command.
			if (reader == null)
				throw new ArgumentNullException("reader");
			if (dli == null)
				throw new ArgumentNullException("dli");

			IExternalReference[] extRefs = dli.ExternalReferences;
			IExternalReference[] sysRefs = new IExternalReference[0];

			if (dli is IDownloadInfo3)
				sysRefs = (dli as IDownloadInfo3).SystemApplicationReferences;

			foreach (IServiceTagReader tag in reader)
			{
				if (tag.TagId == 65407)
				{
					tag.ReadUShort();
					// the service was not executed as this function is not yet implemented
					ServiceNotImplemented = true;
				}
				else if (tag.TagId == 1)
				{
					ERROR ret = ERROR.Ok;
					// Tag 1 holds either one 2-byte code or a count followed by codes, and the
					// first non-Ok code wins. It replaces _reply only while _reply is Ok or
					// Failed, so an earlier specific error is kept.
					if (tag.UnreadContentSize == 2)
						ret = (ERROR)tag.ReadUShort();
					else
					{
						ushort usNumErrors = tag.ReadUShort();
						ret = ERROR.Ok;
						for (ushort i = 0; i < usNumErrors; ++i)
						{
							ret = (ERROR)tag.ReadUShort();
							if (ret != ERROR.Ok)
								break;
						}
					}

					// ignore OK and failed, we assume that pending errors happened already
					if (_reply == ERROR.Ok || _reply == ERROR.Failed)
						_reply = ret;
				}
				else if (tag.TagId == 6)
				{
					ushort ret = tag.ReadUShort();
					// Tag 6 overwrites _reply with any non-Ok code, and with Ok only while _reply
					// is still Ok.
					if (_reply == ERROR.Ok || ret != (ushort)ERROR.Ok)
						_reply = (ERROR)ret;
				}
				else if (tag.TagId == 176)
				{
					foreach (IServiceTagReader child in tag)
					{
						// Dynamic module results inside tag 176 are taken only while no error has
						// been recorded.
						if (child.TagId == 1 && _reply == ERROR.Ok)
							_reply = (ERROR)child.ReadUShort();
					}
				}
				else if (tag.TagId == 133)
				{
					foreach (IServiceTagReader child in tag)
					{
						if (child.TagId == 1)
						{
							// Tag 1 children give an index into the ordinary references and a
							// result code. Code 1287 adds a signature mismatch and 1289 a version
							// mismatch, each followed by expected and actual values; any other
							// code adds an unresolved reference. An index outside the list is
							// reported as its number.
							int nIndex = child.ReadInt();
							int externRef = child.ReadInt();
							string name = nIndex.ToString();
							if (extRefs != null && nIndex >= 0 && nIndex < extRefs.Length)
							{
								name = extRefs[nIndex].Name;
							}

							if (externRef == 1287)
							{
								uint expectedSignature = (uint)child.ReadInt();
								uint actualSignature = (uint)child.ReadInt();
								SignatureMismatch mismatch = new SignatureMismatch(name, expectedSignature, actualSignature);
								_signatureMismatches.Add(mismatch);
							}
							else if (externRef == 1289)
							{
								uint expectedVersion = (uint)child.ReadInt();
								uint actualVersion = (uint)child.ReadInt();
								VersionMismatch mismatch = new VersionMismatch(name, expectedVersion, actualVersion);
								_versionMismatches.Add(mismatch);
							}
							else
							{
								_unresolvedReferences.Add(name);
							}							
						}
						// Tag 3 children index the system application references and always count
						// as unresolved applications. Every other child, including a tag 1 child
						// after its values are read, has its remaining bytes consumed by
						// ReadBytes.
						if (child.TagId == 3)
						{
							int nIndex = child.ReadInt();
							int externRef = child.ReadInt();
							string name = nIndex.ToString();
							if (sysRefs != null && nIndex >= 0 && nIndex < sysRefs.Length)
							{
								name = sysRefs[nIndex].Name;
							}
							_unresolvedApplications.Add(name);
						}
						else
						{
							child.ReadBytes();
						}
					}
				}
				else if ((tag.TagId & 0xFF) == 137)
				{
					// Provider replies are matched by low byte 137, and only the first child is
					// examined. Its tag 7 value goes to every provider whose vendor id equals the
					// upper 16 bits of the tag id.
					ushort usCode = 0;
					foreach (IServiceTagReader child in tag)
					{
						if (child.TagId == 7)
						{
							usCode = child.ReadUShort();
						}
						break;
					}
					if (cdtState != null)
					{
						foreach (ICustomDownloadTagProvider provider in cdtState.ProviderList)
						{
							if (provider.VendorSpecificTagID ==
								((tag.TagId & 0xFFFF0000) >> 16))
							{
								provider.SetDownloadResult(usCode);
							}
						}
					}
				}
				else if (tag.TagId == 117)
				{
					// any boot application reply tag always generates an error
					_reply = ERROR.AppNotCreated;
				}
			}
		}
		#endregion

		#region private vars
		/// <summary>
		/// Affects the 0x0004 boot flag in Execute_PrepareAndPerform and the download-context
		/// update; the two-argument constructor leaves it at the enum default.
		/// </summary>
		private readonly BootProjectTransferMode _transferMode;
		/// <summary>
		/// Filled by EvaluateReply from tag 133 replies and read through the Get methods; the three
		/// lists below are filled the same way.
		/// </summary>
		private readonly LList<string> _unresolvedReferences = new LList<string>();
		private readonly LList<string> _unresolvedApplications = new LList<string>();
		private readonly LList<SignatureMismatch> _signatureMismatches = new LList<SignatureMismatch>();
		private readonly LList<VersionMismatch> _versionMismatches = new LList<VersionMismatch>();

		/// <summary>
		/// Incremented once per continuation frame by PrepareDownload or PrepareBootproject and
		/// written into tag 9 when signing; it starts at 0 for each command object.
		/// </summary>
		private int _nSequenceNumber;
		private readonly OnlineApplication _app;
		private readonly bool _bOnlineChange;
		private readonly bool _bBootProject;
		private bool _bServiceNotImplemented;
		/// <summary>
		/// Starts as Ok; EvaluateReply decides per reply tag whether a new code may replace it.
		/// </summary>
		private ERROR _reply = ERROR.Ok;
		/// <summary>
		/// Flag word written into tag 0 of every device frame; set by Execute_PrepareAndPerform and
		/// extended with 0x0001 by continuation frames.
		/// </summary>
		private ushort _usFlags = 0;
		private EncryptionInfo _encryptionInfo = null;
		private X509EncryptionInfo _x509EncryptionInfo = null;

		/// <summary>
		/// Object identifiers used to find the project info object and the application info
		/// property in the object manager.
		/// </summary>
		private static readonly Guid GUID_PROJECTINFOOBJECT
			= new Guid("{11C0FC3A-9BCF-4dd8-AC38-EFB93363E521}");
		private static readonly Guid GUID_APPLICATIONINFOOBJECTPROPERTY
			= new Guid("{86B3EDF4-9DCC-4f07-85B0-CCB2D559C8B0}");
		#endregion
	}
}
