// Stand-in for the IDE's event data of an added object, version 2 (PELTELOR.ElreVia.Core.Objects).
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
    public class ObjectAddedEventArgs2 : ObjectAddedEventArgs
    {
        public ObjectAddedEventArgs2(int nProjectHandle, Guid objectGuid, IPastedObject pastedObject)
            : base(nProjectHandle, objectGuid, pastedObject)
        {
        }
    }
}
