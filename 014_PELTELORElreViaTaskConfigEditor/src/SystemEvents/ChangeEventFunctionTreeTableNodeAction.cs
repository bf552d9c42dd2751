using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.TaskConfig;
using PELTELOR.ElreVia.TaskConfigEditor.Common;

namespace PELTELOR.ElreVia.TaskConfigEditor.SystemEvents
{
	/// <summary>
	/// Changes the handler function name of a system event: renames the handler, creates a new one
	/// or only binds the name; undo renames back, removes the created handler (kept for redo) or
	/// binds the old name.
	/// </summary>
	internal sealed class ChangeEventFunctionTreeTableNodeAction : SysEventAction
	{
		private readonly ISysEvent _systemEventTemplate;
		private readonly ChangeEventFunctionParams _params;

		private ChangeEventFunctionTreeTableNodeAction(ISysEvent systemEventTemplate, ChangeEventFunctionParams parameter, SysEventsConfigController controller)
			: base(controller)
		{
			_systemEventTemplate = systemEventTemplate;
			_params = parameter;
		}

		internal static IUndoableAction CreateAction(ISysEvent systemEventTemplate, ChangeEventFunctionParams parameter, SysEventsConfigController controller)
		{
			return new ChangeEventFunctionTreeTableNodeAction(systemEventTemplate, parameter, controller);
		}

		public override object Redo()
		{
			EEventFunctionProcessing processing = _params._bRenameFunctions ? EEventFunctionProcessing.Rename
				: _params._bCreateNewFunction ? EEventFunctionProcessing.CreateNew : EEventFunctionProcessing.None;
			return Position(Controller.EventFunctionChanged(_systemEventTemplate, _params, processing), EEditorPosition.Function);
		}

		public override object Undo()
		{
			ChangeEventFunctionParams reversed = _params.Reversed();
			EEventFunctionProcessing processing = _params._bRenameFunctions ? EEventFunctionProcessing.Rename
				: _params._bCreateNewFunction ? EEventFunctionProcessing.DeleteOld : EEventFunctionProcessing.None;
			int iRow = Controller.EventFunctionChanged(_systemEventTemplate, reversed, processing);
			_params._deletedObject = reversed._deletedObject;
			return Position(iRow, EEditorPosition.Function);
		}
	}
}
