// Stand-in for the IDE's project information editor factory: the project information opens in the
// stand-in's table of its values (ProjectInformationEditorView).
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.ProjectInfoObject
{
    [TypeGuid("{8b5f2da3-4e6c-4019-af72-3d9c1e5a8b46}")]
    public class ProjectInformationEditorFactory : IEditorViewFactory
    {
        public string Name => "Project information editor";

        public bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes)
            => objectType != null && typeof(IProjectInfoObject).IsAssignableFrom(objectType);

        public IEditorView Create(int nProjectHandle, Guid objectGuid) => new ProjectInformationEditorView(nProjectHandle, objectGuid);
    }
}
