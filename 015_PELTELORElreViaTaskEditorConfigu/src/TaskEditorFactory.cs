/*
 * Supplies the task editor as an editor view for any object whose type implements ITaskObject.
 * AcceptsObjectType decides whether the factory applies, and Create builds the editor.
 */
namespace PELTELOR.ElreVia.TaskEditor.Configuration
{
	using System;
	using PELTELOR.ElreVia.Core.Components;
	using PELTELOR.ElreVia.Core.Views;
	using PELTELOR.ElreVia.TaskConfig;

	/// <summary>
	/// Opens tasks in the task editor.
	/// </summary>
	[TypeGuid("{8D2C6A41-0E7B-4F3A-9C55-1B4E7D2A6F90}")]
	public class TaskEditorFactory : IEditorViewFactory
	{
		public string Name
		{
			get { return Strings.Get("TaskEditorCaption"); }
		}

		public bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes)
		{
			// A null type gives false, and embeddedObjectTypes has no effect on the answer.
			return objectType != null && typeof(ITaskObject).IsAssignableFrom(objectType);
		}

		public IEditorView Create(int nProjectHandle, Guid objectGuid)
		{
			TaskEditor editor = new TaskEditor();
			// The editor is bound to its project handle and object before it is returned.
			editor.SetObject(nProjectHandle, objectGuid);
			return editor;
		}
	}
}
