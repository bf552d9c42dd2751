using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.TaskConfigEditor.Common;

namespace PELTELOR.ElreVia.TaskConfigEditor.SystemEvents
{
	/// <summary>
	/// Adds a system event with its handler function (created when there is none); undo removes the
	/// event and the handler it created, redo puts that handler back with its body.
	/// </summary>
	internal sealed class AddEventAction : SysEventAction
	{
		private readonly AddEventParams _params;
		private bool _bCreatedFunction;

		private AddEventAction(AddEventParams parameter, SysEventsConfigController controller)
			: base(controller)
		{
			_params = parameter;
		}

		internal static IUndoableAction CreateAction(AddEventParams parameter, SysEventsConfigController controller)
		{
			return new AddEventAction(parameter, controller);
		}

		public override object Redo()
		{
			_bCreatedFunction = !Controller.EventFunctionExits(_params._syseventNew);
			return Position(Controller.AddEvent(_params), EEditorPosition.Function);
		}

		public override object Undo()
		{
			RemoveEventParams remove = new RemoveEventParams(_params._syseventNew, _bCreatedFunction, null, _params._bAddToApplication);
			int iRow = Controller.RemoveEvent(remove);
			_params._deletedObject = remove._deletedObject;
			return Position(iRow - 1, EEditorPosition.Function);
		}
	}
}
