// Stand-in for the IDE's object manager utilities (PELTELOR.ElreVia.ObjectManagerUtilities): searches
// over the objects of a project.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ObjectManagerUtilities
{
    public interface IObjectManagerUtilities
    {
        /// <summary>All objects of the project that are of the type (loaded for reading).</summary>
        List<IObject> GetAllObjects(int nProjectHandle, Type type);
        /// <summary>The nearest object above the child (its parent, the parent's parent, ...) of the type, or null.</summary>
        IMetaObjectStub FindOwningObject(int nProjectHandle, Guid guidObjectChild, Type typeToFind);
        /// <summary>The objects of the type below the parent object (all levels).</summary>
        List<IMetaObjectStub> GetAllMetaObjectStubs(int nProjectHandle, Type typeToFind, Guid guidObjectParent);
        /// <summary>The name of the application with the names of the objects above it ("Device.PLC Logic.Application").</summary>
        string GetFullApplicationName(IMetaObjectStub application);
    }

    public interface IObjectManagerUtilities2 : IObjectManagerUtilities
    {
    }

    public interface IObjectManagerUtilities3 : IObjectManagerUtilities2
    {
    }
}
