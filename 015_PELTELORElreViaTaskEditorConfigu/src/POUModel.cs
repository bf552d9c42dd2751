/*
 * Turns the POU calls of a task into flat table rows of name and comment for a tree-table model,
 * and passes cell edits back to TaskConfigController as name or comment changes with their row
 * index. Refill rebuilds every row from the task and raises the structure change that TaskEditor
 * listens to, so that it refills its list view. Each node keeps the row index it was built with,
 * so the index matches the task only until the call list changes and Refill runs again.
 */
namespace PELTELOR.ElreVia.TaskEditor.Configuration
{
	using System.Windows.Forms;
	using PELTELOR.ElreVia.Controls.Controls;
	using PELTELOR.ElreVia.TaskConfig;

	/// <summary>
	/// The POU calls of the task as table rows: the POU name and the comment. Edits of a cell go to
	/// the controller, which makes them undoable.
	/// </summary>
	internal class POUModel : AbstractTreeTableModel
	{
		internal const int COLUMN_POU = 0;
		internal const int COLUMN_COMMENT = 1;

		private readonly TaskConfigController _controller;

		internal POUModel(TaskConfigController controller)
		{
			_controller = controller;
			// The order of these AddColumn calls must match COLUMN_POU and COLUMN_COMMENT, the
			// indices that GetValue and SetValue dispatch on.
			UnderlyingModel.AddColumn(Strings.Get("ColumnPOU"), HorizontalAlignment.Left, null, null, true);
			UnderlyingModel.AddColumn(Strings.Get("ColumnComment"), HorizontalAlignment.Left, null, null, true);
		}

		/// <summary>Shows the calls of the task again; returns the number of rows.</summary>
		internal int Refill(ITaskObject task)
		{
			UnderlyingModel.ClearRootNodes();
			if (task != null)
			{
				for (int i = 0; i < task.POUs.Count; i++)
				{
					IPouObject pou = task.POUs[i];
					// The loop index becomes the node's row, which the controller gets back with
					// every edit of that node.
					UnderlyingModel.AddRootNode(new POUNode(this, i, pou.Name, pou.Comment));
				}
			}
			RaiseStructureChanged();
			// A null task leaves zero rows and still raises the structure change, so the view is
			// emptied.
			return Sentinel.ChildCount;
		}

		internal string GetName(int iRow)
		{
			return (string)Sentinel.GetChild(iRow).GetValue(COLUMN_POU);
		}

		private sealed class POUNode : ITreeTableNode
		{
			private readonly POUModel _model;
			private readonly int _iRow;
			private readonly string _stName;
			private readonly string _stComment;

			internal POUNode(POUModel model, int iRow, string stName, string stComment)
			{
				_model = model;
				_iRow = iRow;
				_stName = stName;
				// A null comment is kept as empty, so the comment column never yields null.
				_stComment = stComment ?? string.Empty;
			}

			public bool HasChildren { get { return false; } }
			public int ChildCount { get { return 0; } }
			public ITreeTableNode Parent { get { return null; } }
			public ITreeTableNode GetChild(int nIndex) { return null; }
			public int GetIndex(ITreeTableNode node) { return -1; }

			public object GetValue(int nColumnIndex)
			{
				// Any column other than COLUMN_POU yields the comment.
				return nColumnIndex == COLUMN_POU ? _stName : _stComment;
			}

			public bool IsEditable(int nColumnIndex)
			{
				return true;
			}

			public void SetValue(int nColumnIndex, object value)
			{
				// A null or non-string value is passed on as an empty string.
				string stValue = value as string ?? string.Empty;
				if (nColumnIndex == COLUMN_POU)
					_model._controller.PouNameChanged(stValue, _iRow);
				else
					_model._controller.CommentChanged(stValue, _iRow);
			}

			public void SwapChildren(int nIndex1, int nIndex2)
			{
			}
		}
	}
}
