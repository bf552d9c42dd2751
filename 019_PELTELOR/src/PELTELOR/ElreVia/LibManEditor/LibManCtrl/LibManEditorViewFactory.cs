/*
 * Registered under its type GUID, this factory offers the library manager editor for any object
 * type that implements ILibManObject. For each object it opens, it creates a LibManControl bound
 * to the project handle and object guid it is given.
 */
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
    /// <summary>
    /// Opens library manager objects in the library manager editor.
    /// </summary>
    [TypeGuid("{4A1F7C62-9D3E-4B85-A0C7-2E6B8D15F394}")]
    public class LibManEditorViewFactory : IEditorViewFactory
    {
        public string Name => Strings.LibManEditorName;

        public bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes)
        {
            // A null type is rejected, and the embedded object types are not looked at.
            return objectType != null && typeof(ILibManObject).IsAssignableFrom(objectType);
        }

        public IEditorView Create(int nProjectHandle, Guid objectGuid)
        {
            var editor = new LibManControl(0);
            // The control is bound to its object before it is handed back.
            editor.SetObject(nProjectHandle, objectGuid);
            return editor;
        }
    }
}
