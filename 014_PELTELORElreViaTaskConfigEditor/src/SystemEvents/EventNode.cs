using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigEditor.SystemEvents
{
	/// <summary>
	/// One row of the system events table: a configured event. The handler name and the active
	/// switch can be edited (not while monitoring); the edits go to the controller as undoable
	/// actions.
	/// </summary>
	internal sealed class EventNode : ITreeTableNode
	{
		private readonly ISysEvent _sysEvent;
		private readonly EventModel _model;
		private readonly ISysEventsConfigViewListener _controller;

		internal EventNode(ISysEvent sysEvent, EventModel model, ISysEventsConfigViewListener controller)
		{
			_sysEvent = sysEvent;
			_model = model;
			_controller = controller;
		}

		internal ISysEvent SystemEvent { get { return _sysEvent; } }

		/// <summary>The row of the node in the model, -1 when it is in none.</summary>
		internal int GetIndex()
		{
			return _model.IndexOf(this);
		}

		/// <summary>Whether the target offers the event (an unknown one cannot be opened on the device).</summary>
		internal bool Supported
		{
			get { return _controller.IsSupportedEvent(_sysEvent); }
		}

		/// <summary>Whether the handler function exists in the project.</summary>
		internal bool FunctionExists
		{
			get { return _controller.EventFunctionExits(_sysEvent); }
		}

		public bool HasChildren { get { return false; } }
		public int ChildCount { get { return 0; } }
		public ITreeTableNode Parent { get { return null; } }
		public ITreeTableNode GetChild(int nIndex) { return null; }
		public int GetIndex(ITreeTableNode node) { return -1; }

		public object GetValue(int nColumnIndex)
		{
			switch (nColumnIndex)
			{
				case EventModel.COLUMN_NAME: return _sysEvent.Eventname;
				case EventModel.COLUMN_DESCRIPTION: return _sysEvent.Description;
				case EventModel.COLUMN_PARAMETER: return _sysEvent.ParameterStruct;
				case EventModel.COLUMN_LIBRARY: return _sysEvent.Library;
				case EventModel.COLUMN_FUNCTION: return _sysEvent.FunctionToCallName;
				case EventModel.COLUMN_ACTIVE: return _sysEvent.Active;
				default: return string.Empty;
			}
		}

		public bool IsEditable(int nColumnIndex)
		{
			return !_model.Monitoring && (nColumnIndex == EventModel.COLUMN_FUNCTION || nColumnIndex == EventModel.COLUMN_ACTIVE);
		}

		public void SetValue(int nColumnIndex, object value)
		{
			if (!IsEditable(nColumnIndex))
				return;
			if (nColumnIndex == EventModel.COLUMN_FUNCTION)
				_controller.EventFunctionChanged(this, (value as string ?? string.Empty).Trim());
			else if (value is bool && (bool)value != _sysEvent.Active)
				_controller.EventActiveChanged(this, (bool)value);
		}

		public void SwapChildren(int nIndex1, int nIndex2)
		{
		}
	}
}
