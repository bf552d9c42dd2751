namespace PELTELOR.ElreVia.TaskConfigEditor.Common
{
	/// <summary>
	/// What the tabs of the task configuration editor ask of their controller.
	/// </summary>
	public interface ITaskConfigViewListener
	{
		/// <summary>(Re)creates the model of the tab.</summary>
		void Initialize();

		/// <summary>Ties the controller to the editor and shows the editor's object.</summary>
		void SetOwningEditor(TaskConfigEditor editor);
	}
}
