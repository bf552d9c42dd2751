using System;
using System.IO;
using System.Text;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Online.OnlineManager;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// The session half of the online application: login and logout, download, execution control
	/// and monitoring, each through the services of the application's device.
	/// </summary>
	public partial class OnlineApplication
	{
		// Application services (group 2) besides those of the other half.
		private const ushort SRV_LOGIN = 1;
		private const ushort SRV_LOGOUT = 2;
		private const ushort SRV_CREATE = 3;
		private const ushort SRV_START = 16;
		private const ushort SRV_DELETE_BREAKPOINT = 20;
		private const ushort SRV_READ_STATUS = 23;
		private const ushort SRV_SET_NEXT_STATEMENT = 25;
		private const ushort SRV_READ_VALUES = 40;
		private const ushort SRV_WRITE_VALUES = 41;
		private const ushort SRV_FORCE_VALUES = 42;

		/// <summary>The code state the device reports at the application login.</summary>
		private enum CodeState : ushort
		{
			NotOnDevice = 0,
			Same = 1,
			Changed = 2
		}

		private readonly Guid _guidApplication;
		private readonly OnlineDevice _device;
		private readonly MonitoringHelper _monitoringHelper = new MonitoringHelper(TargetByteOrder.LittleEndian);
		private readonly MonitoringHelper _flowHelper = new MonitoringHelper(TargetByteOrder.LittleEndian);
		private readonly Monitoring _monitoring;
		private bool _bDisposed;
		private uint _dwSessionId;
		private Guid _guidCode;
		private Guid _guidData;
		private bool _bFlowValuesDefined;
		private bool _bFlowValuesRedefine;
		private ApplicationState _state;
		private OperatingState _operatingState;
		private IDataLocation _currentPosition;

		internal OnlineApplication(Guid guidApplication, OnlineDevice device)
		{
			_guidApplication = guidApplication;
			_device = device;
			_monitoring = new Monitoring(this);
		}

		public Guid ApplicationGuid => _guidApplication;

		public Guid CodeId => _guidCode;

		public Guid DataId => _guidData;

		public bool IsLoggedIn => !_bDisposed && _dwSessionId != 0 && _device != null && _device.IsConnected;

		/// <summary>The state the device reports now (read at each access).</summary>
		public ApplicationState ApplicationState
		{
			get
			{
				if (!IsLoggedIn)
					return ApplicationState.None;
				ReadStatus();
				return _state;
			}
		}

		public OperatingState OperatingState => IsLoggedIn ? _operatingState : OperatingState.None;

		public IOnlineDevice OnlineDevice => _device;

		/// <summary>
		/// The frames of the halted application; the device reports only the position it halts at,
		/// so there is one frame, the POU and statement of that position.
		/// </summary>
		public ICallStackEntry[] CallStack
		{
			get
			{
				IDataLocation position = CurrentPosition;
				ICompileContext context = position != null ? APEnvironment.LanguageModelMgr.GetCompileContext(_guidApplication) : null;
				IBreakpoint breakpoint = context?.GetBreakpointByCodePosition(position.Area, (uint)position.Offset, out ICompiledPOU _);
				if (breakpoint == null)
					return new ICallStackEntry[0];
				context.GetBreakpointByCodePosition(position.Area, (uint)position.Offset, out ICompiledPOU cpou);
				return new ICallStackEntry[] { new CallStackEntry(_guidApplication, cpou, breakpoint) };
			}
		}

		/// <summary>The code address the device halts at (read from the device), or null.</summary>
		public IDataLocation CurrentPosition
		{
			get
			{
				if (!IsLoggedIn)
					return null;
				ReadStatus();
				return _currentPosition;
			}
		}

		/// <summary>Flow control is not offered by the devices here.</summary>
		public bool FlowControlEnabled => false;

		internal string ApplicationName => APEnvironment.ObjectMgr.GetMetaObjectStub(ProjectHandle, _guidApplication).Name;

		/// <summary>The name of the parent application, or empty for an application below a PLC logic.</summary>
		internal string ParentApplicationName
		{
			get
			{
				Guid guidParent = OnlApplObject?.ParentApplicationGuid ?? Guid.Empty;
				if (guidParent == Guid.Empty || !APEnvironment.ObjectMgr.ExistsObject(ProjectHandle, guidParent))
					return string.Empty;
				return APEnvironment.ObjectMgr.GetMetaObjectStub(ProjectHandle, guidParent).Name;
			}
		}

		internal uint ApplicationSessionId => _dwSessionId;

		internal Guid DeviceGuid => _device.DeviceObjectGuid;

		internal IOnlineApplicationObject OnlApplObject => GetOnlApplObjectFromGuid(_guidApplication) as IOnlineApplicationObject;

		internal bool StopParentAppsOnException => false;

		private static int ProjectHandle => APEnvironment.Engine.Projects.PrimaryProject.Handle;

		internal IOnlineDevice GetDevice() => _device;

		internal Version GetRuntimeVersion() => _device.RuntimeSystemVersion;

		/// <summary>No data tags are recycled by the monitoring here.</summary>
		internal void CleanUpRecycledTags()
		{
		}

		/// <summary>The application object in the primary project, or null.</summary>
		internal static IObject GetOnlApplObjectFromGuid(Guid guidApplication)
		{
			IProject project = APEnvironment.Engine.Projects.PrimaryProject;
			if (project == null || !APEnvironment.ObjectMgr.ExistsObject(project.Handle, guidApplication))
				return null;
			return APEnvironment.ObjectMgr.GetObjectToRead(project.Handle, guidApplication).Object;
		}

		/// <summary>
		/// Dongle encryption of the download code needs a CodeMeter container; none is available, so
		/// the encrypted download is refused.
		/// </summary>
		internal static EncryptionInfo EncryptDownloadCode(IDownloadInfo dli, uint dwFirmCode, uint dwProductCode)
		{
			throw new OnlineManagerException(Strings.Warning_DongleEncryption_Unsecure);
		}

		/// <summary>Writes the tags that create the application on the device.</summary>
		internal void CreateAppOnDeviceService(ITaggedServiceWriter service, string stParentApplicationName)
		{
			IComplexNodeWriter node = service.AddComplexTag(129);
			IDataNodeWriter name = node.AddDataTag(16, ContentAlignment.Align40);
			name.Write(ApplicationName, Encoding.ASCII);
			name.AlignWithFillByte(0);
			if (!string.IsNullOrEmpty(stParentApplicationName))
			{
				IDataNodeWriter parent = node.AddDataTag(18, ContentAlignment.Align40);
				parent.Write(stParentApplicationName, Encoding.ASCII);
				parent.AlignWithFillByte(0);
			}
		}

		#region Login and logout

		public void Login()
		{
			if (_bDisposed)
				throw new ObjectDisposedException(GetType().Name);
			if (IsLoggedIn)
				return;

			OnlineCancelEventArgs before = new OnlineCancelEventArgs(_guidApplication);
			BeforeApplicationLogin?.Invoke(this, before);
			if (before.Cancel)
				throw before.CancelException ?? new CancelledByUserException();

			_device.Connect();
			CodeState codeState = LoginToApplication();
			switch (codeState)
			{
				case CodeState.NotOnDevice:
					if (APEnvironment.MessageService.Prompt(string.Format(Strings.ApplicationNotOnDevice, ApplicationName),
						PromptChoice.YesNo, PromptResult.Yes) != PromptResult.Yes)
					{
						_dwSessionId = 0;
						throw new CancelledByUserException();
					}
					CreateOnDevice();
					Download(false);
					break;
				case CodeState.Changed:
					PromptResult answer = APEnvironment.MessageService.Prompt(string.Format(Strings.ApplicationChanged, ApplicationName),
						PromptChoice.YesNoCancel, PromptResult.Yes);
					if (answer == PromptResult.Yes)
						Download(true);
					else if (answer == PromptResult.No)
						Download(false);
					break;
			}
			ReadStatus();
			AfterApplicationLogin?.Invoke(this, new OnlineEventArgs(_guidApplication));
		}

		/// <summary>
		/// Logs in to the application on the device with the code and data ids of the project. The
		/// device answers with the application's session id and whether it has the same code.
		/// </summary>
		private CodeState LoginToApplication()
		{
			Guid guidCode, guidData;
			APEnvironment.LanguageModelMgr.GetDownloadIds(_guidApplication, out guidCode, out guidData);

			ITaggedServiceWriter service = _device.CreateService(2, SRV_LOGIN);
			IComplexNodeWriter node = service.AddComplexTag(129);
			IDataNodeWriter name = node.AddDataTag(16, ContentAlignment.Align40);
			name.Write(ApplicationName, Encoding.ASCII);
			name.AlignWithFillByte(0);
			IDataNodeWriter ids = node.AddDataTag(17, ContentAlignment.Align40);
			ids.Write(guidCode.ToByteArray());
			ids.Write(guidData.ToByteArray());

			ERROR result = ERROR.Failed;
			CodeState codeState = CodeState.NotOnDevice;
			foreach (IServiceTagReader tag in _device.ExecuteService(service))
			{
				switch (tag.TagId)
				{
					case 1:
						result = (ERROR)tag.ReadUShort();
						break;
					case 2:
						_dwSessionId = tag.ReadUInt();
						break;
					case 3:
						codeState = (CodeState)tag.ReadUShort();
						break;
					case 4:
						_guidCode = new Guid(tag.ReadBytes(16));
						_guidData = new Guid(tag.ReadBytes(16));
						break;
				}
			}
			if (result == ERROR.NoObject)
				return CodeState.NotOnDevice;
			OnlineUtility.ThrowResultException(result);
			return codeState;
		}

		/// <summary>Creates the application on the device; the reply holds its session id.</summary>
		private void CreateOnDevice()
		{
			ITaggedServiceWriter service = _device.CreateService(2, SRV_CREATE);
			CreateAppOnDeviceService(service, ParentApplicationName);
			ERROR result = ERROR.Failed;
			foreach (IServiceTagReader tag in _device.ExecuteService(service))
			{
				if (tag.TagId == 1)
					result = (ERROR)tag.ReadUShort();
				else if (tag.TagId == 2)
					_dwSessionId = tag.ReadUInt();
			}
			OnlineUtility.ThrowResultException(result);
		}

		public void Logout()
		{
			if (!IsLoggedIn)
				return;
			OnlineCancelEventArgs before = new OnlineCancelEventArgs(_guidApplication);
			BeforeApplicationLogout?.Invoke(this, before);
			if (before.Cancel)
				throw before.CancelException ?? new CancelledByUserException();

			_monitoringHelper.Clear(_monitoring);
			_flowHelper.Clear(_monitoring);
			ExecuteSessionService(SRV_LOGOUT);
			_dwSessionId = 0;
			_state = ApplicationState.None;
			AfterApplicationLogout?.Invoke(this, new OnlineEventArgs(_guidApplication));
		}

		public void Dispose()
		{
			if (_bDisposed)
				return;
			try
			{
				Logout();
			}
			catch (OnlineManagerException)
			{
			}
			_bDisposed = true;
		}

		#endregion

		#region Download

		/// <summary>Downloads the application's code, or changes it online.</summary>
		public void Download(bool bOnlineChange)
		{
			if (_bDisposed)
				throw new ObjectDisposedException(GetType().Name);
			if (!IsLoggedIn)
				throw new ApplicationNotLoggedInException(Strings.ApplicationNotLoggedIn);

			IDownloadInfo dli = APEnvironment.DownloadInfoProvider.GetDownloadInfo(_guidApplication);
			if (dli == null)
				throw new OnlineManagerException(string.Format(Strings.ErrNoDownloadInfo, ApplicationName));

			DownloadCommand command = new DownloadCommand(this, bOnlineChange, false, BootProjectTransferMode.Default);
			Guid guidData = _guidData;
			Guid guidCode = _guidCode;
			if (!command.Execute(ref guidData, ref guidCode, dli, null, 0))
				throw new OnlineManagerException(string.Format(Strings.DownloadFailedWithDetails, command.Reply));
			_guidCode = guidCode;
			_guidData = guidData;
			ReadStatus();
		}

		/// <summary>Writes the boot project of the application to a file, as the download would send it.</summary>
		public void CreateBootProject(string stFileName)
		{
			if (_bDisposed)
				throw new ObjectDisposedException(GetType().Name);
			BeforeOfflineBootapplication?.Invoke(this, new OnlineEventArgs(_guidApplication));
			using (BinaryWriter writer = new BinaryWriter(File.Create(stFileName)))
			{
				new DownloadCommand(this, false).CreateBootProject(writer, false);
			}
			AfterOfflineBootapplication?.Invoke(this, new OnlineEventArgs(_guidApplication));
		}

		internal void OnBeforeDownload(ushort usCmd)
		{
			OnlineCancelEventArgs e = new OnlineCancelEventArgs(_guidApplication);
			BeforeApplicationDownload?.Invoke(this, e);
			if (e.Cancel)
				throw e.CancelException ?? new CancelledByUserException();
		}

		internal void OnDuringDownload(ushort usCmd, Exception ex)
		{
			DuringApplicationDownload?.Invoke(this, new OnlineDownloadEventArgs(_guidApplication, usCmd == 6, ex));
		}

		internal void OnAfterDownload(ushort usCmd, Exception ex, BootProjectTransferMode transferMode, bool bFastOnlineChange)
		{
			OnlineDownloadEventArgs e = new OnlineDownloadEventArgs(_guidApplication, usCmd == 6, ex);
			AfterApplicationDownload?.Invoke(this, e);
			AfterApplicationDownload2?.Invoke(this, e);
		}

		#endregion

		#region Execution control

		/// <summary>Starts the application program.</summary>
		public void Start()
		{
			ExecuteSessionService(SRV_START);
			ReadStatus();
		}

		/// <summary>Reads the application and operating state from the device; raises the change events.</summary>
		internal void ReadStatus()
		{
			if (!IsLoggedIn)
				return;
			ApplicationState oldState = _state;
			OperatingState oldOperating = _operatingState;
			IDataLocation oldPosition = _currentPosition;
			_currentPosition = null;
			foreach (IServiceTagReader tag in ExecuteSessionServiceReply(SRV_READ_STATUS))
			{
				if (tag.TagId == 1)
					_state = (ApplicationState)tag.ReadUShort();
				else if (tag.TagId == 2)
					_operatingState = (OperatingState)tag.ReadUInt();
				else if (tag.TagId == 3)
					_currentPosition = new CodeLocation(tag.ReadUShort(), tag.ReadInt());
			}
			if (oldState != _state)
				ApplicationStateChanged?.Invoke(this, new OnlineEventArgs(_guidApplication));
			if (oldOperating != _operatingState)
				OperatingStateChanged?.Invoke(this, new OnlineEventArgs(_guidApplication));
			if (!Equals(oldPosition, _currentPosition))
				CurrentPositionChanged?.Invoke(this, new OnlineEventArgs(_guidApplication));
		}

		private void ExecuteSessionService(ushort usService)
		{
			foreach (IServiceTagReader tag in ExecuteSessionServiceReply(usService))
			{
				if (tag.TagId == 1)
					OnlineUtility.ThrowResultException((ERROR)tag.ReadUShort());
			}
		}

		/// <summary>Sends a service that carries only the application's session id.</summary>
		private IServiceReader ExecuteSessionServiceReply(ushort usService)
		{
			if (_bDisposed)
				throw new ObjectDisposedException(GetType().Name);
			if (!IsLoggedIn)
				throw new ApplicationNotLoggedInException(Strings.ApplicationNotLoggedIn);
			ITaggedServiceWriter service = _device.CreateService(2, usService);
			service.AddComplexTag(129).AddDataTag(17, ContentAlignment.Align40).Write(_dwSessionId);
			return _device.ExecuteService(service);
		}

		#endregion

		#region Breakpoints and stepping

		/// <summary>Sets a breakpoint; a condition is parsed and must compile in the POU.</summary>
		public void SetBreakpoint(ICompiledPOU compiledPOU, IBreakpoint breakpoint, string stInstancePath, string[] tasks,
			HitCountCondition hitCountCondition, int nHitCount, string stCondition)
		{
			IExpression condition = null;
			if (!string.IsNullOrEmpty(stCondition))
			{
				ILanguageModelBuilder4 builder = APEnvironment.LanguageModelMgr.CreateLanguageModelBuilder() as ILanguageModelBuilder4;
				condition = builder.ParseExpression(stCondition, true);
			}
			SetBreakpoint(compiledPOU, breakpoint, stInstancePath ?? string.Empty, tasks, hitCountCondition, nHitCount,
				false, false, condition, string.Empty, string.Empty, false, -1, -1, -1);
			ReadStatus();
		}

		/// <summary>Deletes the breakpoint at the code position of the POU from the device.</summary>
		public void ClearBreakpoint(ICompiledPOU compiledPOU, IBreakpoint breakpoint)
		{
			ClearOnDevice(0x12, compiledPOU.CompiledCode.Location.Area, compiledPOU.CompiledCode.Location.Offset + breakpoint.Offset);
		}

		public void ClearDataBreakpoint(int iArea, int iOffset)
		{
			ClearOnDevice(0x1a, (ushort)iArea, iOffset);
		}

		private void ClearOnDevice(int nTag, ushort area, int nOffset)
		{
			if (!IsLoggedIn)
				throw new ApplicationNotLoggedInException(Strings.ApplicationNotLoggedIn);
			ITaggedServiceWriter service = _device.CreateService(2, SRV_DELETE_BREAKPOINT);
			IComplexNodeWriter node = service.AddComplexTag(129);
			node.AddDataTag(0x11, ContentAlignment.Align40).Write(_dwSessionId);
			IDataNodeWriter address = node.AddDataTag(nTag, ContentAlignment.Align40);
			address.Write(area);
			address.Write(nOffset);
			HandleServiceReply(_device.ExecuteService(service));
		}

		/// <summary>Halts at the next statement of the POU (a call is not entered: the stand-in has none).</summary>
		public void StepInto() => StepToNextStatement();

		public void StepOver() => StepToNextStatement();

		/// <summary>Runs on to the next breakpoint after the POU.</summary>
		public void StepOut() => Start();

		/// <summary>
		/// Sets a temporary breakpoint at the statement after the one the application halts at, then
		/// runs on; at the last statement of the POU it runs on to the next breakpoint.
		/// </summary>
		private void StepToNextStatement()
		{
			IDataLocation position = CurrentPosition;
			ICompileContext context = APEnvironment.LanguageModelMgr.GetCompileContext(_guidApplication);
			if (position != null && context != null)
			{
				IBreakpoint current = context.GetBreakpointByCodePosition(position.Area, (uint)position.Offset, out ICompiledPOU cpou);
				IBreakpoint next = current == null ? null
					: System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OrderBy(cpou.BreakpointList.Breakpoints, b => b.Offset), b => b.Offset > current.Offset);
				if (next != null)
					SetTemporaryBreakpoint(cpou, next, string.Empty, null);
			}
			Start();
		}

		/// <summary>The application continues at the breakpoint position instead of the current one.</summary>
		public void SetNextStatement(IBreakpoint breakpoint, ICompiledPOU compiledPOU)
		{
			if (!IsLoggedIn)
				throw new ApplicationNotLoggedInException(Strings.ApplicationNotLoggedIn);
			ITaggedServiceWriter service = _device.CreateService(2, SRV_SET_NEXT_STATEMENT);
			IComplexNodeWriter node = service.AddComplexTag(129);
			node.AddDataTag(17, ContentAlignment.Align40).Write(_dwSessionId);
			IDataNodeWriter address = node.AddDataTag(18, ContentAlignment.Align40);
			address.Write(compiledPOU.CompiledCode.Location.Area);
			address.Write(compiledPOU.CompiledCode.Location.Offset + breakpoint.Offset);
			HandleServiceReply(_device.ExecuteService(service));
			ReadStatus();
		}

		/// <summary>A code address.</summary>
		private sealed class CodeLocation : IDataLocation
		{
			public CodeLocation(ushort area, int nOffset)
			{
				Area = area;
				Offset = nOffset;
			}

			public ushort Area { get; }
			public int Offset { get; }
			public override bool Equals(object obj) => obj is CodeLocation other && other.Area == Area && other.Offset == Offset;
			public override int GetHashCode() => Area ^ Offset;
		}

		#endregion

		#region Monitoring

		/// <summary>
		/// Applies the queued watch changes and reads the values of every watched expression.
		/// </summary>
		public void UpdateMonitoringValues()
		{
			if (!IsLoggedIn)
				throw new ApplicationNotLoggedInException(Strings.ApplicationNotLoggedIn);
			BeforeMonitoringCycleStarting?.Invoke(this, new OnlineEventArgs(_guidApplication));
			UpdateWatchList();
			_monitoring.Read(_monitoringHelper.WatchList.GetExpressions());
			_monitoringHelper.TimeStamp = DateTime.Now;
			AfterMonitoringCycleFinished?.Invoke(this, new OnlineEventArgs(_guidApplication));
		}

		/// <summary>Writes the prepared values once; the prepared values are cleared.</summary>
		public void WriteVariables(IMonitoringExpression[] expressions)
		{
			if (!IsLoggedIn)
				throw new ApplicationNotLoggedInException(Strings.ApplicationNotLoggedIn);
			_monitoring.Write(expressions, SRV_WRITE_VALUES, false);
			foreach (IMonitoringExpression monexp in expressions)
			{
				monexp.PreparedValue = null;
				monexp.PreparedRawValue = null;
			}
			OnWritingVariables?.Invoke(this, new OnlineEventArgs2(_guidApplication, OnlineEventCause.ValuesWritten, expressions));
		}

		/// <summary>Forces the prepared values until they are released; the force list keeps them.</summary>
		public void ForceVariables(IMonitoringExpression[] expressions)
		{
			if (!IsLoggedIn)
				throw new ApplicationNotLoggedInException(Strings.ApplicationNotLoggedIn);
			_monitoring.Write(expressions, SRV_FORCE_VALUES, true);
			foreach (IMonitoringExpression monexp in expressions)
			{
				_monitoringHelper.ForceList.Force((Core.LanguageModel.IAbsoluteAddressInfo)monexp.VarRef.AddressInfo,
					MonitoringHelper.GetPreparedRawValue(monexp, true));
				monexp.Forced = true;
				monexp.PreparedValue = null;
				monexp.PreparedRawValue = null;
			}
			OnForcingVariables?.Invoke(this, new OnlineEventArgs2(_guidApplication, OnlineEventCause.ValuesForced, expressions));
		}

		internal ForceList ForceList => _monitoringHelper.ForceList;

		internal WatchList WatchList => _monitoringHelper.WatchList;

		#endregion
	}
}
