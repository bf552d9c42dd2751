// Stand-in for the IDE's manager of the view factories (PELTELOR.ElreVia.Core.Views): the default
// editor of a type is the first registered IEditorViewFactory that accepts it; objects without one
// open in the frame's stand-in text editor, so there is no factory to name (Guid.Empty).
using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Views
{
    public class StandInViewFactoryManager : IViewFactoryManager
    {
        public Guid GetDefaultEditorViewFactory(Type objectType, Type[] embeddedObjectTypes)
        {
            var model = ComponentModel.ComponentModel.Singleton;
            foreach (Type type in model.FindImplementations(typeof(IEditorViewFactory)))
            {
                IEditorViewFactory factory;
                try { factory = (IEditorViewFactory)model.CreateInstance(type); }
                catch (Exception) { continue; }
                if (factory.AcceptsObjectType(objectType, embeddedObjectTypes))
                    return TypeGuidAttribute.FromType(type).Guid;
            }
            return Guid.Empty;
        }
    }
}
