using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ELREVIA.Online.Services;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// The file system half of the online device: the application list, the reset to origin, the
	/// directory listing and the file transfers, here on the stand-in device at the address.
	/// </summary>
	public partial class OnlineDevice
	{
		private StandInDevice Device => StandInDevice.Get(_stAddress);

		public void ReadApplicationList(out string[] names, out ApplicationState[] states)
		{
			if (!IsConnected)
				Helper.ThrowDeviceNotConnectedException();
			names = Device.Applications.Select(a => a.Name).ToArray();
			states = Device.Applications.Select(a => a.State).ToArray();
		}

		public void ResetOrigin()
		{
			if (!IsConnected)
				Helper.ThrowDeviceNotConnectedException();
			Device.ResetOrigin();
		}

		public void ResetOrigin(ResetOriginConfigurations configurations)
		{
			ResetOrigin();
		}

		public IDirectoryFunctionService CreateDirFunctionService()
		{
			return new StandInDirectoryService(Device);
		}

		public IDeviceIdentification GetTargetIdent(out string stDeviceName, out string stVendorName, out string stDeviceVersion)
		{
			StandInDevice device = Device;
			stDeviceName = device.Name;
			stVendorName = string.Empty;
			stDeviceVersion = device.DeviceVersion;
			return new DeviceIdentification { Type = device.DeviceType, Id = device.DeviceId, Version = device.DeviceVersion };
		}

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
		}

		private class StandInDirInfo : IDirInfo3
		{
			public string Name { get; set; }
			public uint Flag { get; set; }
			public long Size { get; set; }
			public AdditonalDirInfoFlags AdditionalDirInfoFlags => AdditonalDirInfoFlags.None;
			public string GetFileSize() => Size + " bytes";
		}

		/// <summary>Lists a directory of the device's files; null for a directory that holds none.</summary>
		private class StandInDirectoryService : IDirectoryFunctionService
		{
			private readonly StandInDevice _device;

			public StandInDirectoryService(StandInDevice device) { _device = device; }

			public IAsyncResult BeginGetDirectoryInfos(AsyncCallback callback, object state, string stPath, bool bWithSize)
			{
				string stPrefix = stPath.TrimEnd('/') + "/";
				List<IDirInfo> infos = null;
				lock (_device)
				{
					foreach (KeyValuePair<string, byte[]> file in _device.Files.Where(f => f.Key.StartsWith(stPrefix, StringComparison.OrdinalIgnoreCase)))
					{
						infos = infos ?? new List<IDirInfo>();
						string stRest = file.Key.Substring(stPrefix.Length);
						int nSlash = stRest.IndexOf('/');
						if (nSlash < 0)
							infos.Add(new StandInDirInfo { Name = stRest, Flag = 0, Size = file.Value.Length });
						else if (!infos.Any(i => i.Flag == 2 && i.Name == stRest.Substring(0, nSlash)))
							infos.Add(new StandInDirInfo { Name = stRest.Substring(0, nSlash), Flag = 2 });
					}
				}
				CompletedResult result = new CompletedResult(state) { Value = infos?.ToArray() };
				callback?.Invoke(result);
				return result;
			}

			public IDirInfo[] EndGetDirectoryInfo(IAsyncResult result) => (IDirInfo[])((CompletedResult)result).Value;
		}

		/// <summary>Copies between a host stream and a file of the stand-in device at once.</summary>
		private class StandInFileTransfer : IFileDownload2, IFileUpload3, ICheckedFileTransfer
		{
			private readonly StandInDevice _device;
			private readonly Stream _hostStream;
			private readonly string _stDeviceFile;

			public StandInFileTransfer(StandInDevice device, Stream hostStream, string stDeviceFile)
			{
				_device = device;
				_hostStream = hostStream;
				_stDeviceFile = stDeviceFile.Replace('\\', '/');
			}

			public void DisableCheckedFileTransfer() { }

			public void SetHostPath(string stHostPath) { }

			public IAsyncResult BeginDownload(bool bOverwrite, AsyncCallback callback, object state)
			{
				CompletedResult result = new CompletedResult(state);
				try
				{
					MemoryStream content = new MemoryStream();
					_hostStream.CopyTo(content);
					lock (_device)
						_device.Files[_stDeviceFile] = content.ToArray();
				}
				catch (Exception ex)
				{
					result.Exception = ex;
				}
				callback?.Invoke(result);
				return result;
			}

			public void GetProgress(IAsyncResult result, out DownloadProgress progress, out long lTransferred, out long lTotal)
			{
				progress = DownloadProgress.Finishing;
				lTransferred = lTotal = 0;
			}

			public void CancelDownload(IAsyncResult result) { }

			public void EndDownload(IAsyncResult result) => Throw(result);

			public IAsyncResult BeginUpload(bool bOverwrite, AsyncCallback callback, object state)
			{
				CompletedResult result = new CompletedResult(state);
				byte[] content;
				lock (_device)
					_device.Files.TryGetValue(_stDeviceFile, out content);
				if (content == null)
					result.Exception = new OnlineManagerException("The device has no file " + _stDeviceFile + ".");
				else
					_hostStream.Write(content, 0, content.Length);
				callback?.Invoke(result);
				return result;
			}

			public void GetProgress(IAsyncResult result, out UploadProgress progress, out long lTransferred, out long lTotal)
			{
				progress = UploadProgress.Finishing;
				lTransferred = lTotal = 0;
			}

			public void CancelUpload(IAsyncResult result) { }

			public void EndUpload(IAsyncResult result) => Throw(result);

			private static void Throw(IAsyncResult result)
			{
				if (result is CompletedResult completed && completed.Exception != null)
					throw completed.Exception;
			}
		}
	}
}
