// Stand-in for the IDE's project compare (PELTELOR.ElreVia.ProjectCompare): tells whether two objects
// of a type are equal; declaration only.
using System;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ProjectCompare
{
    public interface IObjectComparer
    {
        bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes);
        bool CheckEquality(IObject leftObject, IObject rightObject, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties);
    }
}
