// Stand-in for the IDE's factory of folder objects ("Folder" in Add object and --add).
using System;
using System.Drawing;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Objects
{
    [TypeGuid("{b2c6b9d4-3f2a-4e65-a1d7-0f9e8c7b6a52}")]
    public class FolderObjectFactory : IObjectFactory
    {
        public Guid Namespace => Guid.Empty;
        public string Name => "Folder";
        public string Description => "A folder for objects";
        public Icon SmallIcon => null;
        public Icon LargeIcon => null;
        public System.Windows.Forms.Control WizardPage => null;
        public System.Windows.Forms.Control ObjectNameControl => null;
        public IObject Create() => new FolderObject();
        public IObject Create(string[] stBatchArguments) => Create();
        public void ObjectCreated(int nProjectHandle, Guid guidObject) { }
        public bool AcceptsParentObject(IObject parentObject) => true;
        public Type ObjectType => typeof(FolderObject);
        public Type[] EmbeddedObjectTypes => null;
        public string ObjectBaseName => "Folder";
    }
}
