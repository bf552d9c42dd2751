// Stand-in for the IDE's manager of the view factories (PELTELOR.ElreVia.Core.Views); declaration only.
using System;

namespace PELTELOR.ElreVia.Core.Views
{
    public interface IViewFactoryManager
    {
        /// <summary>The type guid of the editor view factory that opens objects of the type, or Guid.Empty.</summary>
        Guid GetDefaultEditorViewFactory(Type objectType, Type[] embeddedObjectTypes);
    }
}
