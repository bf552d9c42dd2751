using System;
using System.IO;
using System.Threading;
using ELREVIA.Online.Services;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// The connection half of the online device: the channel through the gateway, the session
	/// login and the execution of services.
	/// </summary>
	public partial class OnlineDevice : IDisposable
	{
		/// <summary>Session ids up to this value mean "no session yet".</summary>
		private const uint MAGIC_SESSION_ID = 0x11;

		private const uint SESS_INFO_CLIENT_TYPE_PROGRAMMING_SYSTEM = 1;

		private readonly Guid _guidDeviceObject;
		private readonly IDeviceIdentification _explicitDeviceId;
		private readonly string _stAddress;
		private readonly Gateway _gateway;
		private Channel _channel;
		private bool _bDisposed;
		private bool _reLogin;
		private bool _duringLoginWithSession;
		private bool _newAuthentication;
		private uint _dwSessionId;
		private uint _tempSessionIdDuringLogin;
		private uint _dwChallenge;
		private TargetProperties _flags;
		private CryptType _cryptTypeToUse = CryptType.None;
		private readonly CryptType _supportedCryptType = CryptType.ASYMMETRIC;
		private string _stUsername = string.Empty;
		private string _stPassword = string.Empty;
		private string _stUsernameLastValid;
		private string _stPasswordLastValid;

		/// <summary>The online device of a device object; it connects to the address in the device object's settings.</summary>
		internal OnlineDevice(Guid guidDeviceObject)
		{
			_guidDeviceObject = guidDeviceObject;
			IDeviceObject deviceObject = GetDeviceObjectFromGuid(guidDeviceObject);
			_stAddress = deviceObject?.CommunicationAddress ?? string.Empty;
			_gateway = Gateway.Local;
		}

		/// <summary>An online device for an address, checked against an explicit identification.</summary>
		internal OnlineDevice(string stAddress, IDeviceIdentification deviceId)
		{
			_stAddress = stAddress;
			_explicitDeviceId = deviceId;
			_gateway = Gateway.Local;
		}

		public Guid DeviceObjectGuid => _guidDeviceObject;

		public bool IsConnected => !_bDisposed && _channel != null && _dwSessionId > MAGIC_SESSION_ID;

		internal TargetByteOrder ByteOrder => _channel?.ByteOrder ?? TargetByteOrder.LittleEndian;

		/// <summary>
		/// The runtime version from the device's target settings; without them the version of a
		/// current runtime (3.5.16.0) is assumed.
		/// </summary>
		internal Version RuntimeSystemVersion
		{
			get
			{
				try
				{
					IDeviceObject deviceObject = GetDeviceObjectFromGuid(_guidDeviceObject);
					IDeviceIdentification id = deviceObject?.DeviceIdentification ?? _explicitDeviceId;
					ITargetSettings settings = APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(id);
					string stVersion = LocalTargetSettings.RuntimeVersion.GetStringValue(settings);
					if (!string.IsNullOrEmpty(stVersion))
						return new Version(stVersion);
				}
				catch
				{
				}
				return Constants.RTS_VERSION_35160;
			}
		}

		public ITargetDescription2 TargetDescription { get; private set; }

		public void SetTargetDescription(ITargetDescription2 targetDescription)
		{
			TargetDescription = targetDescription;
		}

		/// <summary>The address of the target description set, or null.</summary>
		public IDeviceAddress GetDeviceAddressInUse() => TargetDescription?.Address;

		/// <summary>The user and password of the next login.</summary>
		public void SetCredentials(string stUsername, string stPassword)
		{
			_stUsername = stUsername ?? string.Empty;
			_stPassword = stPassword ?? string.Empty;
		}

		/// <summary>Opens the channel, logs in to the device and checks its identification.</summary>
		public void Connect()
		{
			if (_bDisposed)
				throw new ObjectDisposedException(GetType().Name);
			if (IsConnected)
				return;

			_gateway.Connect();
			_channel = _gateway.OpenChannel(_stAddress);
			try
			{
				ERROR eResult = DeviceLogin();
				if (eResult != ERROR.Ok)
					throw new OnlineManagerException(string.Format(Strings.LoginFailed, eResult));
				CheckTargetIdent();
			}
			catch
			{
				Disconnect();
				throw;
			}
		}

		private readonly System.Collections.Generic.List<object> _sharedTokens = new System.Collections.Generic.List<object>();

		/// <summary>Connects unless connected; the connection stays until every token has disconnected.</summary>
		public void SharedConnect(object token)
		{
			Connect();
			lock (_sharedTokens)
				_sharedTokens.Add(token);
		}

		public void SharedDisconnect(object token)
		{
			bool bLast;
			lock (_sharedTokens)
			{
				_sharedTokens.Remove(token);
				bLast = _sharedTokens.Count == 0;
			}
			if (bLast)
				Disconnect();
		}

		/// <summary>True when the device reported the property at its login.</summary>
		public bool HasProperty(TargetProperties property) => (_flags & property) == property;

		/// <summary>A transfer into the file system of the device, through its file services.</summary>
		public IFileDownload CreateFileDownload(Stream hostStream, string stDeviceFileName)
		{
			return new FileTransfer(this, hostStream, stDeviceFileName);
		}

		public IFileUpload CreateFileUpload(Stream hostStream, string stDeviceFileName)
		{
			return new FileTransfer(this, hostStream, stDeviceFileName);
		}

		public void Disconnect()
		{
			_channel?.Close();
			_channel = null;
			_dwSessionId = 0;
			_tempSessionIdDuringLogin = 0;
			_dwChallenge = 0;
		}

		public void Dispose()
		{
			Disconnect();
			_bDisposed = true;
		}

		/// <summary>
		/// The IDE asks here for the user and password in a dialog; here they are the ones given to
		/// SetCredentials before the login.
		/// </summary>
		private void InteractiveLogin()
		{
			if (_stUsername == null)
				_stUsername = string.Empty;
			if (_stPassword == null)
				_stPassword = string.Empty;
		}

		public ITaggedServiceWriter CreateService(long lServiceGroup, ushort usServiceId)
		{
			if (_channel == null)
				Helper.ThrowDeviceNotConnectedException();
			return new TaggedServiceWriter(_channel.CommunicationBufferSize, 0xCD55, _channel.ByteOrder,
				lServiceGroup, usServiceId, _dwSessionId);
		}

		public IServiceReader ExecuteService(IServiceWriter service)
		{
			if (_bDisposed)
				throw new ObjectDisposedException(GetType().Name);
			if (_channel == null)
				Helper.ThrowDeviceNotConnectedException();
			byte[] request;
			using (MemoryStream ms = new MemoryStream())
			{
				service.WriteTo(new BinaryWriter(ms));
				request = ms.ToArray();
			}
			byte[] reply = _channel.ExecuteService(request);
			return new ServiceReader(reply, _channel.ByteOrder);
		}

		/// <summary>The stand-in channel answers at once, so the result is complete when it is returned.</summary>
		public IAsyncResult BeginExecuteService(IServiceWriter service, AsyncCallback callback, object state)
		{
			ServiceResult result = new ServiceResult(state);
			try
			{
				result.Reader = ExecuteService(service);
			}
			catch (Exception ex)
			{
				result.Exception = ex;
			}
			callback?.Invoke(result);
			return result;
		}

		public IServiceReader EndExecuteService(IAsyncResult result)
		{
			ServiceResult serviceResult = (ServiceResult)result;
			if (serviceResult.Exception != null)
				throw serviceResult.Exception;
			return serviceResult.Reader;
		}

		public void GetServiceStatus(IAsyncResult result, out int nTotalItems, out byte byCountInService, out int nNextItem, out int nProgress)
		{
			nTotalItems = 0;
			byCountInService = 0;
			nNextItem = 0;
			nProgress = 0;
		}

		/// <summary>The device object in the primary project, or null.</summary>
		internal static IDeviceObject GetDeviceObjectFromGuid(Guid guidDeviceObject)
		{
			IProject project = APEnvironment.Engine.Projects.PrimaryProject;
			if (project == null || guidDeviceObject == Guid.Empty
				|| !APEnvironment.ObjectMgr.ExistsObject(project.Handle, guidDeviceObject))
				return null;
			return APEnvironment.ObjectMgr.GetObjectToRead(project.Handle, guidDeviceObject).Object as IDeviceObject;
		}

		private class ServiceResult : IAsyncResult
		{
			private readonly ManualResetEvent _done = new ManualResetEvent(true);

			public ServiceResult(object state)
			{
				AsyncState = state;
			}

			public IServiceReader Reader { get; set; }
			public Exception Exception { get; set; }
			public object AsyncState { get; }
			public WaitHandle AsyncWaitHandle => _done;
			public bool CompletedSynchronously => true;
			public bool IsCompleted => true;
		}
	}
}
