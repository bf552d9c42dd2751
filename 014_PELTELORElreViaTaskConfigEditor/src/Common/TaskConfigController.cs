using System;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigEditor.Common
{
	/// <summary>
	/// Base of the controllers of the editor's tabs: the task configuration to read or change, and
	/// the editor's undo manager, whose actions the controllers run.
	/// </summary>
	internal abstract class TaskConfigController
	{
		protected TaskConfigEditor _editor;

		/// <summary>
		/// Ties the controller to the editor; undo and redo of the editor's actions are reported to
		/// OnActionUndoneOrRedone.
		/// </summary>
		public virtual void SetOwningEditor(TaskConfigEditor editor)
		{
			if (_editor != null && _editor.UndoManager != null)
			{
				_editor.UndoManager.ActionUndone -= OnActionUndoneOrRedone;
				_editor.UndoManager.ActionRedone -= OnActionUndoneOrRedone;
			}
			_editor = editor;
			if (_editor != null && _editor.UndoManager != null)
			{
				_editor.UndoManager.ActionUndone += OnActionUndoneOrRedone;
				_editor.UndoManager.ActionRedone += OnActionUndoneOrRedone;
			}
		}

		/// <summary>A copy of the task configuration to change, kept by the editor until it saves; null when it cannot be changed.</summary>
		protected ITaskConfigObject4 TaskConfigToModify
		{
			get { return _editor == null ? null : _editor.GetTaskConfigObject(true) as ITaskConfigObject4; }
		}

		protected ITaskConfigObject7 TaskConfigToRead
		{
			get { return _editor == null ? null : _editor.GetTaskConfigObject(false) as ITaskConfigObject7; }
		}

		/// <summary>
		/// Does the action and records it as one undo step; a throwing action leaves nothing to
		/// undo. Without an undo manager the change is done but cannot be undone.
		/// </summary>
		protected void ExecuteUndoableAction(IUndoableAction action)
		{
			if (action == null)
				return;
			IUndoManager undoMgr = _editor == null ? null : _editor.UndoManager;
			if (undoMgr == null)
			{
				action.Redo();
				return;
			}
			undoMgr.BeginCompoundAction(string.Empty);
			try
			{
				action.Redo();
				undoMgr.AddAction(action);
			}
			finally
			{
				undoMgr.EndCompoundAction();
			}
		}

		/// <summary>An action of the editor was undone or redone; e.Result is where it happened.</summary>
		protected virtual void OnActionUndoneOrRedone(object sender, UndoEventArgs e)
		{
		}
	}
}
