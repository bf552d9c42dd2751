/*
 * Carries out the device's application list, reset to origin, identification, directory listing
 * and file transfers, each as a request and reply of tagged services. ExecuteFileService builds
 * every file-group request from a path, an offset and an optional piece of content, and both the
 * directory listing and the file transfer go through it. Their Begin methods finish all the work
 * before returning and call the callback on the caller's thread. Errors are stored in a
 * CompletedResult and thrown again by the matching End method.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// The file system half of the online device: the application list, the reset to origin, the
	/// target identification, the directory listing and the file transfers, each a service to the
	/// device.
	/// </summary>
	public partial class OnlineDevice
	{
		private const ushort SRV_READ_APPLICATION_LIST = 24;
		private const ushort SRV_RESET_ORIGIN = 47;
		private const long SG_FILE = 8;
		private const ushort SRV_FILE_DIRECTORY = 1;
		private const ushort SRV_FILE_WRITE = 2;
		private const ushort SRV_FILE_READ = 3;

		/// <summary>
		/// Names and states fill separate lists in reply order, so an index pairs a name with its
		/// state only when every entry carries both subtags.
		/// </summary>
		public void ReadApplicationList(out string[] names, out ApplicationState[] states)
		{
			if (!IsConnected)
				Helper.ThrowDeviceNotConnectedException();
			List<string> nameList = new List<string>();
			List<ApplicationState> stateList = new List<ApplicationState>();
			foreach (IServiceTagReader tag in ExecuteService(CreateService(2, SRV_READ_APPLICATION_LIST)))
			{
				// A result tag goes to ThrowResultException; application entries come as complex
				// tags 129 with the name in subtag 16 and the state in subtag 17.
				if (tag.TagId == 65407)
					OnlineUtility.ThrowResultException((ERROR)tag.ReadUShort());
				else if (tag.TagId == 129)
				{
					foreach (IServiceTagReader subTag in tag)
					{
						if (subTag.TagId == 16)
							nameList.Add(subTag.ReadString(Encoding.ASCII));
						else if (subTag.TagId == 17)
							stateList.Add((ApplicationState)subTag.ReadUShort());
					}
				}
			}
			names = nameList.ToArray();
			states = stateList.ToArray();
		}

		public void ResetOrigin()
		{
			if (!IsConnected)
				Helper.ThrowDeviceNotConnectedException();
			foreach (IServiceTagReader tag in ExecuteService(CreateService(2, SRV_RESET_ORIGIN)))
			{
				if (tag.TagId == 65407)
					OnlineUtility.ThrowResultException((ERROR)tag.ReadUShort());
			}
		}

		/// <summary>
		/// The configurations are not used; this does the same as the parameterless reset.
		/// </summary>
		public void ResetOrigin(ResetOriginConfigurations configurations)
		{
			ResetOrigin();
		}

		public IDirectoryFunctionService CreateDirFunctionService()
		{
			return new DirectoryService(this);
		}

		/// <summary>The identification check without an expected identification: the device tells its own.</summary>
		public IDeviceIdentification GetTargetIdent(out string stDeviceName, out string stVendorName, out string stDeviceVersion)
		{
			uint dwDeviceType = 0, dwIdentification = 0, dwVersion = 0;
			stDeviceName = string.Empty;
			stVendorName = string.Empty;
			foreach (IServiceTagReader tag in ExecuteService(CreateService(1, 1)))
			{
				if (tag.TagId == 1)
				{
					dwDeviceType = tag.ReadUInt();
					dwIdentification = tag.ReadUInt();
					dwVersion = tag.ReadUInt();
				}
				else if (tag.TagId == 2)
				{
					tag.ReadUInt(); // length
					stDeviceName = tag.ReadString(Encoding.Unicode);
				}
			}
			stDeviceVersion = string.Format("{0}.{1}.{2}.{3}", (dwVersion >> 24) & 0xFF, (dwVersion >> 16) & 0xFF, (dwVersion >> 8) & 0xFF, dwVersion & 0xFF);
			// The two 16-bit halves are written as four hex digits each: 0x00120034 gives "0012
			// 0034".
			string stId = string.Format("{0:X4} {1:X4}", (dwIdentification >> 16) & 0xFFFF, dwIdentification & 0xFFFF);
			return APEnvironment.DeviceRepository.CreateDeviceIdentification((int)dwDeviceType, stId, stDeviceVersion);
		}

		/// <summary>
		/// Executes a file service on the device path (tag 1) at the offset (tag 3); the device's result
		/// comes in tag 65407.
		/// </summary>
		private List<IServiceTagReader> ExecuteFileService(ushort usService, string stPath, int nOffset, byte[] content, out int nCount, out ERROR result)
		{
			ITaggedServiceWriter service = CreateService(SG_FILE, usService);
			IDataNodeWriter path = service.AddDataTag(1, ContentAlignment.Align40);
			// Backslashes become forward slashes ("a\b.txt" becomes "a/b.txt"), and the UTF-8 text
			// is then padded with zero bytes up to the alignment.
			path.Write(stPath.Replace('\\', '/'), Encoding.UTF8);
			path.AlignWithFillByte(0);
			// The offset is always sent; the listing passes 0.
			service.AddDataTag(3, ContentAlignment.Align40).Write(nOffset);
			nCount = 0;
			if (content != null)
			{
				// As much of the content as the frame takes.
				IDataNodeWriter data = service.AddDataTag(2, ContentAlignment.Align40);
				// The piece is limited by the free space in the frame and by the bytes left: with
				// 10000 bytes, offset 0 and 4000 bytes available, 4000 are written, and the caller
				// moves the offset on by nCount.
				nCount = Math.Min(data.AvailableBytes, content.Length - nOffset);
				data.Write(content, nOffset, nCount);
			}
			// The reply is copied into a list so that callers can search it more than once.
			List<IServiceTagReader> tags = ExecuteService(service).ToList();
			IServiceTagReader resultTag = tags.Find(t => t.TagId == 65407);
			// A reply without a result tag counts as Failed.
			result = resultTag == null ? ERROR.Failed : (ERROR)resultTag.ReadUShort();
			return tags;
		}

		/// <summary>
		/// The wait handle is created signalled, because the work is always done by the time the
		/// result is handed out.
		/// </summary>
		private class CompletedResult : IAsyncResult
		{
			private readonly ManualResetEvent _done = new ManualResetEvent(true);
			public CompletedResult(object state) { AsyncState = state; }
			public object Value { get; set; }
			public Exception Exception { get; set; }
			public object AsyncState { get; }
			public WaitHandle AsyncWaitHandle => _done;
			public bool CompletedSynchronously => true;
			public bool IsCompleted => true;

			public void Throw()
			{
				if (Exception != null)
					throw Exception;
			}
		}

		private class DirInfo : IDirInfo3
		{
			public string Name { get; set; }
			public uint Flag { get; set; }
			public long Size { get; set; }
			public AdditonalDirInfoFlags AdditionalDirInfoFlags => AdditonalDirInfoFlags.None;
			/// <summary>
			/// A Size of 512 gives "512 bytes".
			/// </summary>
			public string GetFileSize() => Size + " bytes";
		}

		/// <summary>Lists a directory of the device: an entry (tag 130) each file or subdirectory; null when the device refuses.</summary>
		private class DirectoryService : IDirectoryFunctionService
		{
			private readonly OnlineDevice _device;

			public DirectoryService(OnlineDevice device) { _device = device; }

			public IAsyncResult BeginGetDirectoryInfos(AsyncCallback callback, object state, string stPath, bool bWithSize)
			{
				CompletedResult result = new CompletedResult(state);
				try
				{
					// Trailing slashes are cut, so "/dir/" is asked for as "/dir". The count is
					// discarded because no content is sent.
					List<IServiceTagReader> tags = _device.ExecuteFileService(SRV_FILE_DIRECTORY, stPath.TrimEnd('/'), 0, null, out _, out ERROR error);
					List<IDirInfo> infos = new List<IDirInfo>();
					foreach (IServiceTagReader entry in tags.Where(t => t.TagId == 130))
					{
						DirInfo info = new DirInfo();
						foreach (IServiceTagReader subTag in entry)
						{
							if (subTag.TagId == 1)
								info.Name = subTag.ReadString(Encoding.UTF8);
							else if (subTag.TagId == 2)
								info.Flag = subTag.ReadUInt();
							else if (subTag.TagId == 3)
								info.Size = subTag.ReadLong();
						}
						infos.Add(info);
					}
					// Entries are parsed even when the device reports an error, but the listing is
					// null unless the result is Ok.
					result.Value = error == ERROR.Ok ? infos.ToArray() : null;
				}
				catch (Exception ex)
				{
					result.Exception = ex;
				}
				// The callback runs before this method returns.
				callback?.Invoke(result);
				return result;
			}

			public IDirInfo[] EndGetDirectoryInfo(IAsyncResult result)
			{
				((CompletedResult)result).Throw();
				// Throws the stored exception if there is one; otherwise returns the array, or
				// null when the device refused.
				return (IDirInfo[])((CompletedResult)result).Value;
			}
		}

		/// <summary>Copies between a host stream and a file of the device, a frame of the file a service.</summary>
		private class FileTransfer : IFileDownload2, IFileUpload3, ICheckedFileTransfer
		{
			private readonly OnlineDevice _device;
			private readonly Stream _hostStream;
			private readonly string _stDeviceFile;

			public FileTransfer(OnlineDevice device, Stream hostStream, string stDeviceFile)
			{
				_device = device;
				_hostStream = hostStream;
				_stDeviceFile = stDeviceFile;
			}

			public void DisableCheckedFileTransfer() { }

			public void SetHostPath(string stHostPath) { }

			public IAsyncResult BeginDownload(bool bOverwrite, AsyncCallback callback, object state)
			{
				CompletedResult result = new CompletedResult(state);
				try
				{
					// The whole host stream, from its current position, is buffered in memory
					// before anything is sent.
					MemoryStream content = new MemoryStream();
					_hostStream.CopyTo(content);
					byte[] bytes = content.ToArray();
					int nOffset = 0;
					// Empty content writes once with a count of 0 and then stops, since 0 is not
					// below 0.
					do
					{
						_device.ExecuteFileService(SRV_FILE_WRITE, _stDeviceFile, nOffset, bytes, out int nCount, out ERROR error);
						OnlineUtility.ThrowResultException(error);
						// For 10000 bytes at 4000 per frame, the writes go at offsets 0, 4000 and
						// 8000, and the last one carries 2000 bytes.
						nOffset += nCount;
					}
					while (nOffset < bytes.Length);
				}
				catch (Exception ex)
				{
					// Any failure, including a device error from ThrowResultException, is kept
					// here and thrown again by EndDownload.
					result.Exception = ex;
				}
				callback?.Invoke(result);
				return result;
			}

			public void GetProgress(IAsyncResult result, out DownloadProgress progress, out long lTransferred, out long lTotal)
			{
				// Progress always reports Finishing with zero counts, because the transfer has
				// already ended by the time it can be asked.
				progress = DownloadProgress.Finishing;
				lTransferred = lTotal = 0;
			}

			public void CancelDownload(IAsyncResult result) { }

			public void EndDownload(IAsyncResult result) => ((CompletedResult)result).Throw();

			/// <summary>The device sends the file's size (tag 4) and a piece of it from the offset (tag 2).</summary>
			public IAsyncResult BeginUpload(bool bOverwrite, AsyncCallback callback, object state)
			{
				CompletedResult result = new CompletedResult(state);
				try
				{
					int nOffset = 0, nSize = 0, nCount = 0;
					do
					{
						// Each request asks for the file from the current offset. A missing file
						// gets its own message before the general result check.
						List<IServiceTagReader> tags = _device.ExecuteFileService(SRV_FILE_READ, _stDeviceFile, nOffset, null, out _, out ERROR error);
						if (error == ERROR.NoObject)
							throw new OnlineManagerException("The device has no file " + _stDeviceFile + ".");
						OnlineUtility.ThrowResultException(error);
						// The size is read again from every reply; if tag 4 is missing it is 0,
						// which ends the loop after the first piece.
						nSize = tags.Find(t => t.TagId == 4)?.ReadInt() ?? 0;
						byte[] piece = tags.Find(t => t.TagId == 2)?.ReadBytes() ?? new byte[0];
						_hostStream.Write(piece, 0, piece.Length);
						nCount = piece.Length;
						// The loop stops when the offset reaches the size or the device sends an
						// empty piece: a size of 6000 read in pieces of 4000 and 2000 ends at
						// offset 6000.
						nOffset += nCount;
					}
					while (nOffset < nSize && nCount > 0);
				}
				catch (Exception ex)
				{
					// The failure is thrown again by EndUpload; bytes already written to the host
					// stream stay there.
					result.Exception = ex;
				}
				callback?.Invoke(result);
				return result;
			}

			public void GetProgress(IAsyncResult result, out UploadProgress progress, out long lTransferred, out long lTotal)
			{
				progress = UploadProgress.Finishing;
				lTransferred = lTotal = 0;
			}

			public void CancelUpload(IAsyncResult result) { }

			public void EndUpload(IAsyncResult result) => ((CompletedResult)result).Throw();
		}
	}
}
