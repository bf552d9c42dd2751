// Stand-in for the IDE's object property (PELTELOR.ElreVia.Core.Objects): extra data a meta
// object carries beside its object.
using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IObjectProperty : IArchivable, ICloneable
    {
    }
}
