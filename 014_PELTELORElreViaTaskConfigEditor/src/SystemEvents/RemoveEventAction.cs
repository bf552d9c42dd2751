using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.TaskConfigEditor.Common;

namespace PELTELOR.ElreVia.TaskConfigEditor.SystemEvents
{
	/// <summary>
	/// Removes a system event (and its handler function when asked); undo puts both back at their
	/// row.
	/// </summary>
	internal sealed class RemoveEventAction : SysEventAction
	{
		private readonly RemoveEventParams _params;

		private RemoveEventAction(RemoveEventParams parameter, SysEventsConfigController controller)
			: base(controller)
		{
			_params = parameter;
		}

		internal static IUndoableAction CreateAction(RemoveEventParams parameter, SysEventsConfigController controller)
		{
			return new RemoveEventAction(parameter, controller);
		}

		public override object Redo()
		{
			return Position(Controller.RemoveEvent(_params) - 1, EEditorPosition.Function);
		}

		public override object Undo()
		{
			return Position(Controller.InsertEvent(_params), EEditorPosition.Function);
		}
	}
}
