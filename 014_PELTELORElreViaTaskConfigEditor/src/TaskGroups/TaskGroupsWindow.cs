using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigEditor.TaskGroups
{
	/// <summary>
	/// The task groups tab: the groups of the task configuration with their cores and the tasks
	/// assigned to each. The stand-in tab shows them; groups are edited in the tasks' editors.
	/// </summary>
	internal class TaskGroupsWindow : UserControl
	{
		private readonly TreeView _tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
		private TaskConfigEditor _editor;

		internal TaskGroupsWindow()
		{
			Controls.Add(_tree);
		}

		internal void SetEditor(TaskConfigEditor editor)
		{
			_editor = editor;
			Fill();
		}

		internal void SetOwningTabControlAndTagePage(TabControl tabControl, TabPage tabPage)
		{
			OwningTabControl = tabControl;
			OwningTabPage = tabPage;
		}

		internal TabControl OwningTabControl { get; private set; }

		internal TabPage OwningTabPage { get; private set; }

		/// <summary>The tab has no commands of its own.</summary>
		internal bool CanExecuteStandardCommand(Guid commandGuid)
		{
			return false;
		}

		internal void ExecuteStandardCommand(Guid commandGuid)
		{
		}

		internal void DoAfterLogin()
		{
			_tree.Enabled = false;
		}

		internal void DoAfterLogout()
		{
			_tree.Enabled = true;
			Fill();
		}

		/// <summary>The groups shown, each as "group: task, task".</summary>
		internal string[] Groups
		{
			get
			{
				string[] groups = new string[_tree.Nodes.Count];
				for (int i = 0; i < groups.Length; i++)
				{
					TreeNode node = _tree.Nodes[i];
					string[] tasks = new string[node.Nodes.Count];
					for (int j = 0; j < tasks.Length; j++)
						tasks[j] = node.Nodes[j].Text;
					groups[i] = ((TaskGroupNode)node.Tag).TaskGroup.Groupname + ": " + string.Join(", ", tasks);
				}
				return groups;
			}
		}

		private void Fill()
		{
			_tree.BeginUpdate();
			_tree.Nodes.Clear();
			ITaskConfigObject4 tco = _editor == null ? null : _editor.GetTaskConfigObject(false) as ITaskConfigObject4;
			if (tco != null)
			{
				foreach (ITaskGroup group in tco.GetTaskGroups())
				{
					TaskGroupNode groupNode = new TaskGroupNode(group);
					TreeNode node = new TreeNode(groupNode.ToString()) { Tag = groupNode };
					foreach (ITaskObject task in tco.Tasks)
					{
						ITaskObject5 task5 = task as ITaskObject5;
						if (task5 != null && string.Equals(task5.TaskGroup, group.Groupname, StringComparison.OrdinalIgnoreCase))
							node.Nodes.Add(new TreeNode(new TaskNode(task).ToString()) { Tag = new TaskNode(task) });
					}
					_tree.Nodes.Add(node);
				}
				_tree.ExpandAll();
			}
			_tree.EndUpdate();
		}
	}
}
