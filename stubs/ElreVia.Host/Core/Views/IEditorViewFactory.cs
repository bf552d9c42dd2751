// Stand-in for the IDE's factory of the editor of an object type (PELTELOR.ElreVia.Core.Views): the
// frame opens an object in the editor of the first registered factory that accepts its type.
using System;

namespace PELTELOR.ElreVia.Core.Views
{
    public interface IEditorViewFactory
    {
        string Name { get; }
        bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes);
        /// <summary>An editor view that shows the object.</summary>
        IEditorView Create(int nProjectHandle, Guid objectGuid);
    }
}
