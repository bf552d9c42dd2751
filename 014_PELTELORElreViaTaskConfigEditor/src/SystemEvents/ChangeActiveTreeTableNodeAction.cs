/*
 * Undoable switch of a system event's active flag: Redo sets the flag to the stored value through
 * the controller, and Undo sets its negation. Both return the edited row packed with the Active
 * cell for focusing; for row 3 that is (3 << 16) | Active.
 */
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.TaskConfig;
using PELTELOR.ElreVia.TaskConfigEditor.Common;

namespace PELTELOR.ElreVia.TaskConfigEditor.SystemEvents
{
	/// <summary>
	/// Switches a system event on or off.
	/// </summary>
	internal sealed class ChangeActiveTreeTableNodeAction : SysEventAction
	{
		private readonly ISysEvent _systemEventTemplate;
		private readonly bool _bActive;

		private ChangeActiveTreeTableNodeAction(ISysEvent systemEventTemplate, bool bActive, SysEventsConfigController controller)
			: base(controller)
		{
			_systemEventTemplate = systemEventTemplate;
			_bActive = bActive;
		}

		internal static IUndoableAction CreateAction(ISysEvent systemEventTemplate, bool bActive, SysEventsConfigController controller)
		{
			return new ChangeActiveTreeTableNodeAction(systemEventTemplate, bActive, controller);
		}

		public override object Redo()
		{
			return Position(Controller.EventActiveChanged(_systemEventTemplate, _bActive), EEditorPosition.Active);
		}

		public override object Undo()
		{
			// Negating _bActive gives back the earlier state only if the edit actually flipped the
			// flag.
			return Position(Controller.EventActiveChanged(_systemEventTemplate, !_bActive), EEditorPosition.Active);
		}
	}
}
