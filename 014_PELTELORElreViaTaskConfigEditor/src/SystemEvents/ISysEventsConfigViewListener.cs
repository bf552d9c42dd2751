/*
 * Lists the calls the system events tab makes on its controller: selection, button commands,
 * sorting, monitoring state, window lifetime and cell edits, plus queries the rows use for their
 * display.
 */
using System;
using PELTELOR.ElreVia.TaskConfig;
using PELTELOR.ElreVia.TaskConfigEditor.Common;

namespace PELTELOR.ElreVia.TaskConfigEditor.SystemEvents
{
	/// <summary>
	/// The controller of the system events tab as the tab sees it: what the user did.
	/// </summary>
	internal interface ISysEventsConfigViewListener : ITaskConfigViewListener
	{
		EventModel EventModel { get; }
		void EventNodeSelected(EventNode selectedNode);
		void AddEvent();
		void RemoveEvent();
		void OpenEventFunction();
		void ShowEventInformation();
		void OnlineReset();
		void StartMonitoring(Guid guidApplication);
		void StopMonitoring();
		void MonitoringStopped();
		bool IsSupportedEvent(ISysEvent sysevent);
		void SelectEvent(short sWhichEvent);
		void Sort(int iWhichColumn);
		void PresentationLayerCreated();
		void PresentationLayerDestroyed();
		/// <summary>
		/// EventNode passes the new name trimmed, and an empty string when the cell value is not a
		/// string.
		/// </summary>
		void EventFunctionChanged(EventNode eventNode, string stNewFunctionName);
		void EventActiveChanged(EventNode eventNode, bool bActive);
		bool EventFunctionExits(ISysEvent sysevent);
	}
}
