// Stand-in for the IDE's object manager utilities: walks the project through the object manager.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ObjectManagerUtilities
{
    [TypeGuid("{c3a81f6e-2d47-4b09-8e5a-61f0d2b7c948}")]
    public class StandInObjectManagerUtilities : IObjectManagerUtilities2
    {
        private static IObjectManager ObjectMgr => (IObjectManager)Core.ComponentModel.ComponentModel.Singleton.Resolve(typeof(IObjectManager), true, false);

        public List<IObject> GetAllObjects(int nProjectHandle, Type type)
        {
            var result = new List<IObject>();
            foreach (Guid guid in ObjectMgr.GetAllObjects(nProjectHandle))
            {
                IMetaObjectStub mos = ObjectMgr.GetMetaObjectStub(nProjectHandle, guid);
                if (mos != null && type.IsAssignableFrom(mos.ObjectType))
                    result.Add(ObjectMgr.GetObjectToRead(nProjectHandle, guid).Object);
            }
            return result;
        }

        public string GetFullApplicationName(IMetaObjectStub application) => ObjectMgr.GetFullName(application.ProjectHandle, application.ObjectGuid);

        public List<IMetaObjectStub> GetAllMetaObjectStubs(int nProjectHandle, Type typeToFind, Guid guidObjectParent)
        {
            var result = new List<IMetaObjectStub>();
            IMetaObjectStub parent = ObjectMgr.GetMetaObjectStub(nProjectHandle, guidObjectParent);
            if (parent != null)
                Collect(nProjectHandle, parent, typeToFind, result);
            return result;
        }

        public IMetaObjectStub FindOwningObject(int nProjectHandle, Guid guidObjectChild, Type typeToFind)
        {
            if (!ObjectMgr.ExistsObject(nProjectHandle, guidObjectChild))
                return null;
            Guid guid = ObjectMgr.GetMetaObjectStub(nProjectHandle, guidObjectChild).ParentObjectGuid;
            while (guid != Guid.Empty && ObjectMgr.ExistsObject(nProjectHandle, guid))
            {
                IMetaObjectStub mos = ObjectMgr.GetMetaObjectStub(nProjectHandle, guid);
                if (typeToFind.IsAssignableFrom(mos.ObjectType))
                    return mos;
                guid = mos.ParentObjectGuid;
            }
            return null;
        }

        private static void Collect(int nProjectHandle, IMetaObjectStub parent, Type type, List<IMetaObjectStub> result)
        {
            foreach (Guid guid in parent.SubObjectGuids)
            {
                IMetaObjectStub mos = ObjectMgr.GetMetaObjectStub(nProjectHandle, guid);
                if (mos == null)
                    continue;
                if (type.IsAssignableFrom(mos.ObjectType))
                    result.Add(mos);
                Collect(nProjectHandle, mos, type, result);
            }
        }
    }
}
