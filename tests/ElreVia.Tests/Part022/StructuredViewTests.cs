/*
 * Resolves the structured-view determinator from the component model and checks that a project
 * whose root objects are folders gets a view listing those roots by name.
 */
using System;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Objects;
using Xunit;

namespace ElreVia.Tests.Part022
{
    public class StructuredViewTests : ProjectTestBase
    {
        [Fact]
        public void DiscriminatorPicksTheFolderViewWithoutProviders()
        {
            IProject project = Engine.Instance.Projects.CreateProject(PathOf("sv.project"), true);
            ObjectMgr.AddObject(project.Handle, Guid.Empty, Guid.Empty, new FolderObject(), "Top", -1);
            var determinator = (IStructuredViewDeterminator)ComponentModel.Singleton.Resolve(typeof(IStructuredViewDeterminator), true, false);

            // The same GUID is expected for typeof(object) below, so a FolderObject root gets the
            // view that the determinator returns for any type.
            IStructuredView view = determinator.GetStructuredViewForRootObjectType(project.Handle, typeof(FolderObject));

            Assert.Equal(new Guid("{21AF5390-2942-461a-BF89-951AAF6999F1}"), view.StructuredViewGuid);
            Assert.Equal(new[] { "Top" }, view.Nodes.Select(n => n.Name));
            Assert.Equal(view.StructuredViewGuid, determinator.GetStructuredViewGuidForRootObjectType(typeof(object)));
        }
    }
}
