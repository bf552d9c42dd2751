// Stand-in for the IDE's meta object (PELTELOR.ElreVia.Core.Objects): an object of a project with
// its name, place in the tree and properties, as the object manager hands it out.
using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IMetaObject : IArchivable
    {
        int ProjectHandle { get; }
        Guid ObjectGuid { get; }
        IObject Object { get; }
        string Name { get; }
        Guid Namespace { get; }
        Guid[] SubObjectGuids { get; }
        bool OrderedSubObjects { get; }
        int Index { get; }
        Guid ParentObjectGuid { get; }
        bool IsToModify { get; }
        IObjectProperty[] Properties { get; }
        IObjectProperty GetProperty(Guid propertyGuid);
        void AddProperty(IObjectProperty property);
        void RemoveProperty(Guid propertyGuid);
        /// <summary>A copy of the meta object and its object.</summary>
        object Clone();
    }
}
