/*
 * Accepts any object type that implements ITaskConfigObject and, for such an object, builds a
 * TaskConfigEditor bound to the given project handle and object GUID.
 */
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigEditor
{
	/// <summary>
	/// Opens task configurations in the task configuration editor.
	/// </summary>
	[TypeGuid("{2E8F5C73-4A1B-4D69-8E30-7F9B1C6D2A45}")]
	public class TaskConfigEditorFactory : IEditorViewFactory
	{
		public string Name
		{
			get { return Helper.I18N("TaskConfigEditorName"); }
		}

		public bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes)
		{
			// A null object type is rejected before the type check, and the embedded object types
			// are ignored.
			return objectType != null && typeof(ITaskConfigObject).IsAssignableFrom(objectType);
		}

		public IEditorView Create(int nProjectHandle, Guid objectGuid)
		{
			TaskConfigEditor editor = new TaskConfigEditor();
			editor.SetObject(nProjectHandle, objectGuid);
			return editor;
		}
	}
}
