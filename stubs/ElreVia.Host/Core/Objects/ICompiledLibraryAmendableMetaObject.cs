// Stand-in for the IDE's meta object that can be copied with further properties for a compiled library.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface ICompiledLibraryAmendableMetaObject
    {
        IMetaObject CloneWithAdditionalProperties(List<IObjectProperty> additionalProperties);
    }
}
