/*
 * The monitor tab shows one ListView row per task of the editor's task configuration, with a
 * TaskVariable cell for each device-reported member and a TaskConstant cell for the configured
 * cycle time. ShowTasks rebuilds the rows and stops monitoring first. StartMonitoring and
 * StopMonitoring pass the application to every cell, and the stored application also gates the
 * double-click toggle.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigEditor
{
	/// <summary>
	/// The monitor tab: one row per task with its state and cycle statistics as the device reports
	/// them while logged in, and the configured cycle time.
	/// </summary>
	internal class MonitorWindow : UserControl
	{
		/// <summary>
		/// Member names in column order: member i fills column i + 1; index 0 is the task state,
		/// and every other member is a number.
		/// </summary>
		private static readonly string[] s_members = { "wTaskStatus", "dwIECCycleCount", "dwCycleCount", "dwLastCycleTime", "dwAverageCycleTime", "dwMaxCycleTime", "dwMinCycleTime", "diJitter", "diJitterMin", "diJitterMax" };
		/// <summary>
		/// Twelve columns: the task name, the ten members, then the configured cycle time.
		/// </summary>
		private static readonly string[] s_columns = { "ColumnTask", "ColumnStatus", "ColumnIECCycleCount", "ColumnCycleCount", "ColumnLastCycleTime", "ColumnAverageCycleTime", "ColumnMaxCycleTime", "ColumnMinCycleTime", "ColumnJitter", "ColumnJitterMin", "ColumnJitterMax", "ColumnConfiguredCycleTime" };

		private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
		private readonly List<TaskVariable> _cells = new List<TaskVariable>();
		private readonly Dictionary<ListViewItem.ListViewSubItem, TaskConstant> _constants = new Dictionary<ListViewItem.ListViewSubItem, TaskConstant>();
		private TaskConfigEditor _editor;
		private Guid _guidApplication = Guid.Empty;

		internal MonitorWindow()
		{
			foreach (string stColumn in s_columns)
				_list.Columns.Add(Helper.I18N(stColumn), 90);
			_list.MouseDoubleClick += (s, e) =>
			{
				ListViewHitTestInfo hit = _list.HitTest(e.Location);
				TaskConstant constant;
				// Only a configured-cycle-time cell toggles, and only while monitoring, because
				// StopMonitoring sets the application back to Guid.Empty.
				if (hit.SubItem != null && _guidApplication != Guid.Empty && _constants.TryGetValue(hit.SubItem, out constant))
					constant.ToggleValue();
			};
			Controls.Add(_list);
		}

		internal void SetEditor(TaskConfigEditor editor)
		{
			_editor = editor;
			ShowTasks();
		}

		/// <summary>Shows the rows of the tasks anew, without values.</summary>
		internal void ShowTasks()
		{
			// The old cells are stopped before the lists that hold them are cleared.
			StopMonitoring();
			_list.Items.Clear();
			_cells.Clear();
			_constants.Clear();
			ITaskConfigObject tco = _editor == null ? null : _editor.GetTaskConfigObject(false);
			if (tco == null)
				return;
			ITaskChecker4 checker = tco.Checker as ITaskChecker4;
			foreach (ITaskObject task in tco.Tasks)
			{
				ListViewItem item = new ListViewItem(task.Name);
				for (int i = 1; i < s_columns.Length; i++)
					item.SubItems.Add(string.Empty);
				_list.Items.Add(item);
				for (int i = 0; i < s_members.Length; i++)
					_cells.Add(new TaskVariable(s_members[i], i == 0 ? VarType.VT_STATE : VarType.VT_NUMBER, task.Name, item.SubItems[i + 1], s_members[i] == "diJitter"));
				IStringRepresentationProvider configured = NotApplicableStringRepresentationProvider.Instance;
				TimeSpan tsInterval;
				string stError;
				// Only cyclic tasks whose interval the checker can evaluate get a value; all other
				// tasks keep the not-applicable text.
				if (task.KindOf == KindOfTask.Cyclic && checker != null && checker.EvaluateTaskInterval(task, out tsInterval, out stError))
					configured = new CycleTimeStringRepresentationProvider(tsInterval.Ticks / 10, false);
				TaskConstant constantCell = new TaskConstant(item.SubItems[s_columns.Length - 1], configured);
				_cells.Add(constantCell);
				// Keyed by the subitem so that the double-click handler can find the cell under
				// the mouse.
				_constants[item.SubItems[s_columns.Length - 1]] = constantCell;
			}
		}

		internal void StartMonitoring(Guid guidApplication)
		{
			_guidApplication = guidApplication;
			foreach (TaskVariable cell in _cells)
				cell.StartMonitoring(guidApplication);
		}

		internal void StopMonitoring()
		{
			_guidApplication = Guid.Empty;
			foreach (TaskVariable cell in _cells)
				cell.StopMonitoring();
		}

		/// <summary>The texts shown in the row of a task.</summary>
		internal string[] GetRow(string stTask)
		{
			foreach (ListViewItem item in _list.Items)
			{
				if (item.Text == stTask)
				{
					string[] texts = new string[item.SubItems.Count];
					for (int i = 0; i < texts.Length; i++)
						texts[i] = item.SubItems[i].Text;
					return texts;
				}
			}
			// Returns null when no row has that task name; if several rows share the name, the
			// first one wins.
			return null;
		}
	}
}
