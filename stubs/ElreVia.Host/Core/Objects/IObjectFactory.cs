// Stand-in for the IDE's object factory (PELTELOR.ElreVia.Core.Objects): creates the objects of
// one type for "Add object".
using System;
using System.Drawing;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IObjectFactory
    {
        Guid Namespace { get; }
        string Name { get; }
        string Description { get; }
        Icon SmallIcon { get; }
        Icon LargeIcon { get; }
        System.Windows.Forms.Control WizardPage { get; }
        System.Windows.Forms.Control ObjectNameControl { get; }
        IObject Create();
        IObject Create(string[] stBatchArguments);
        void ObjectCreated(int nProjectHandle, Guid guidObject);
        bool AcceptsParentObject(IObject parentObject);
        Type ObjectType { get; }
        Type[] EmbeddedObjectTypes { get; }
        string ObjectBaseName { get; }
    }
}
