using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.TaskConfigEditor
{
	/// <summary>
	/// Tells the task icons of the devices tree the online state: whether an application is
	/// logged in, its state and the states of its tasks, which it watches from the first question
	/// after login until logout.
	/// </summary>
	[TypeGuid("{7A3D0B52-61C4-4E8F-9B27-5C1E8D4F3A60}")]
	public class EventListener
	{
		private readonly TaskObjectOnlineStateObserver _observer = new TaskObjectOnlineStateObserver();
		private readonly System.Collections.Generic.HashSet<Guid> _monitored = new System.Collections.Generic.HashSet<Guid>();

		public EventListener()
		{
			IOnlineManager onlineMgr = APEnvironment.OnlineMgr;
			if (onlineMgr != null)
			{
				onlineMgr.AfterApplicationLogin += OnAfterApplicationLogin;
				onlineMgr.BeforeApplicationLogout += OnBeforeApplicationLogout;
			}
		}

		public bool IsLoggedIn(Guid guidApplication)
		{
			IOnlineApplication app = GetApplication(guidApplication);
			return app != null && app.IsLoggedIn;
		}

		public ApplicationState GetOnlineApplicationState(Guid guidApplication)
		{
			IOnlineApplication app = GetApplication(guidApplication);
			return app == null ? ApplicationState.None : app.ApplicationState;
		}

		/// <summary>The state flags the device reports for the task; 0 while unknown.</summary>
		internal TaskStates GetTaskState(Guid guidTask, Guid guidApplication)
		{
			if (IsLoggedIn(guidApplication) && _monitored.Add(guidApplication))
				_observer.StartMonitoring(guidApplication);
			return _observer.GetTaskState(guidTask, guidApplication);
		}

		private IOnlineApplication GetApplication(Guid guidApplication)
		{
			if (guidApplication == Guid.Empty || APEnvironment.OnlineMgr == null)
				return null;
			return APEnvironment.OnlineMgr.GetApplication(guidApplication);
		}

		private void OnAfterApplicationLogin(object sender, OnlineEventArgs e)
		{
			if (_monitored.Add(e.GuidApplication))
				_observer.StartMonitoring(e.GuidApplication);
			_observer.UpdateNagivator(e.GuidApplication);
		}

		private void OnBeforeApplicationLogout(object sender, OnlineCancelEventArgs e)
		{
			if (_monitored.Remove(e.GuidApplication))
				_observer.StopMonitoring(e.GuidApplication);
			_observer.UpdateNagivator(e.GuidApplication);
		}
	}
}
