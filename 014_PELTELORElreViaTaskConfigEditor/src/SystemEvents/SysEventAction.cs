using System;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.TaskConfigEditor.Common;

namespace PELTELOR.ElreVia.TaskConfigEditor.SystemEvents
{
	/// <summary>
	/// Base of the undoable actions of the system events tab; Undo and Redo return the cell to
	/// focus as an EEditorPosition with the row in its upper 16 bits.
	/// </summary>
	internal abstract class SysEventAction : IUndoableAction
	{
		protected SysEventAction(SysEventsConfigController controller)
		{
			Controller = controller;
		}

		protected SysEventsConfigController Controller { get; private set; }

		public virtual string Description { get { return string.Empty; } }

		public abstract object Undo();

		public abstract object Redo();

		public bool Merge(IUndoableAction action)
		{
			return false;
		}

		/// <summary>The cell of a row (-1: the first row).</summary>
		protected static object Position(int iRow, EEditorPosition cell)
		{
			return (EEditorPosition)(((uint)Math.Max(0, iRow) << 16) | (uint)cell);
		}
	}
}
