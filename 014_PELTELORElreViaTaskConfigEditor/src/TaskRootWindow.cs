/*
 * Fills a docked list box with the target's task limits, one string per line, produced by
 * TaskConfigEditor.CollectTargetTaskInfoStrings from the editor's TargetTaskInfo; Lines reads them
 * back.
 */
using System.Windows.Forms;
using PELTELOR.ElreVia.TaskConfig;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.TaskConfigEditor
{
	/// <summary>
	/// The properties tab: the task limits of the target, one line each.
	/// </summary>
	internal class TaskRootWindow : UserControl
	{
		private readonly ListBox _lines = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };

		internal TaskRootWindow()
		{
			Controls.Add(_lines);
		}

		internal void SetEditor(TaskConfigEditor editor)
		{
			// Clearing first makes each call replace the old lines, and when the editor has no
			// target task info the list stays empty.
			_lines.Items.Clear();
			ITargetTaskInfo4 tti = editor.TargetTaskInfo;
			if (tti == null)
				return;
			LList<string> lines = TaskConfigEditor.CollectTargetTaskInfoStrings(tti);
			foreach (string stLine in lines)
				_lines.Items.Add(stLine);
		}

		/// <summary>The lines shown.</summary>
		internal string[] Lines
		{
			get
			{
				string[] lines = new string[_lines.Items.Count];
				_lines.Items.CopyTo(lines, 0);
				return lines;
			}
		}
	}
}
