using System;
using System.Text;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// A watched variable: the monitoring expression an online application reads, with the value
	/// decoded from the raw bytes by the size and type of the variable.
	/// </summary>
	internal class OnlineVarRef : IOnlineVarRef, IMonitoringExpression, IOnlineVarRef2
	{
		private readonly IVarRef _varRef;

		public OnlineVarRef(IVarRef varRef)
		{
			_varRef = varRef;
		}

		public IVarRef VarRef => _varRef;

		public byte[] RawValue { get; set; }

		public object PreparedValue { get; set; }

		public byte[] PreparedRawValue { get; set; }

		public bool Forced { get; set; }

		public VarRefState State => RawValue != null ? VarRefState.Valid : VarRefState.ComError;

		/// <summary>Null until a value was read.</summary>
		public object Value
		{
			get
			{
				byte[] raw = RawValue;
				if (raw == null)
					return null;
				TypeClass typeClass = _varRef.WatchExpression?.Type?.Class ?? TypeClass.None;
				if (typeClass == TypeClass.String)
					return Encoding.ASCII.GetString(raw).Split('\0')[0];
				if (typeClass == TypeClass.WString)
					return Encoding.Unicode.GetString(raw).Split('\0')[0];
				if (typeClass == TypeClass.Bool)
					return raw.Length > 0 && raw[0] != 0;
				switch (raw.Length)
				{
					case 1: return raw[0];
					case 2: return BitConverter.ToInt16(raw, 0);
					case 4: return BitConverter.ToInt32(raw, 0);
					case 8: return BitConverter.ToInt64(raw, 0);
					default: return raw;
				}
			}
		}

		private OnlineVarRefEventHandler _changed;
		private IOnlineApplication _monitoredApplication;

		public object Tag { get; set; }

		/// <summary>
		/// Raised after each monitoring cycle of the watch's application (while a handler is
		/// attached).
		/// </summary>
		public event OnlineVarRefEventHandler Changed
		{
			add
			{
				if (_changed == null && _monitoredApplication == null)
				{
					_monitoredApplication = APEnvironment.OnlineMgr.GetApplication(_varRef.ApplicationGuid);
					if (_monitoredApplication != null)
						_monitoredApplication.AfterMonitoringCycleFinished += OnAfterMonitoringCycleFinished;
				}
				_changed += value;
			}
			remove
			{
				_changed -= value;
				if (_changed == null && _monitoredApplication != null)
				{
					_monitoredApplication.AfterMonitoringCycleFinished -= OnAfterMonitoringCycleFinished;
					_monitoredApplication = null;
				}
			}
		}

		/// <summary>Ends the watch: the application reads it no more.</summary>
		public void Release()
		{
			(APEnvironment.OnlineMgr.GetApplication(_varRef.ApplicationGuid) as OnlineApplication)?.RemoveMonitoringExpression(this);
		}

		private void OnAfterMonitoringCycleFinished(object sender, OnlineEventArgs e)
		{
			_changed?.Invoke(this);
		}
	}
}
