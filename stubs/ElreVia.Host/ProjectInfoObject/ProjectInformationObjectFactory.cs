// Stand-in for the IDE's way to make the project information: an object factory that the project
// tree's Add object offers (at the top of the project); the object takes the fixed GUID
// ProjectInformationObject.ObjectGuid, as every project holds its project information under it.
using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ProjectInfoObject
{
    [TypeGuid("{7a4e1c92-3d5b-4f08-9e61-2c8b0d4f7a35}")]
    public class ProjectInformationObjectFactory : IObjectFactory
    {
        public Guid Namespace => Guid.Empty;

        public string Name => "Project Information";

        public string Description => "Title, company, version and further values of the project";

        public Icon SmallIcon => null;

        public Icon LargeIcon => null;

        public Control WizardPage => null;

        public Control ObjectNameControl => null;

        public IObject Create() => new ProjectInformationObject();

        public IObject Create(string[] stBatchArguments) => Create();

        public void ObjectCreated(int nProjectHandle, Guid guidObject)
        {
        }

        public bool AcceptsParentObject(IObject parentObject) => parentObject == null;

        public Type ObjectType => typeof(ProjectInformationObject);

        public Type[] EmbeddedObjectTypes => null;

        public string ObjectBaseName => Name;
    }
}
