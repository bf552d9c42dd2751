/*
 * Lists each task of the editor's task configuration in a details list view, next to the names of
 * its POUs joined by commas; the list is rebuilt when the editor is set and after each compile.
 */
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigEditor
{
	/// <summary>
	/// The variable usage tab: for each task the POUs it calls; shown again after each compile.
	/// </summary>
	internal class VariableUsageWindow : UserControl
	{
		private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
		private TaskConfigEditor _editor;

		internal VariableUsageWindow()
		{
			_list.Columns.Add(Helper.I18N("ColumnTask"), 160);
			_list.Columns.Add(Helper.I18N("ColumnPOUs"), 400);
			Controls.Add(_list);
		}

		internal void SetEditor(TaskConfigEditor editor)
		{
			_editor = editor;
			Fill();
		}

		internal void OnAfterCompile(CompileEventArgs e)
		{
			Fill();
		}

		private void Fill()
		{
			_list.Items.Clear();
			// With no editor set, or when the editor returns no task configuration, the list is
			// left empty.
			ITaskConfigObject tco = _editor == null ? null : _editor.GetTaskConfigObject(false);
			if (tco == null)
				return;
			foreach (ITaskObject task in tco.Tasks)
				_list.Items.Add(new ListViewItem(new[] { task.Name, string.Join(", ", task.POUs.Select(p => p.Name)) }));
		}
	}
}
