// Stand-in for the IDE's duplication attribute (PELTELOR.ElreVia.Core.Components): how Clone copies
// a field. The parts write the members two ways; the second is an alias.
using System;

namespace PELTELOR.ElreVia.Core.Components
{
    public enum DuplicationMethod
    {
        Clone,
        Reference,
        DeepClone,
        ByValue,
        CLONE = Clone,
        ByReference = Reference,
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public class DefaultDuplicationAttribute : Attribute
    {
        public DefaultDuplicationAttribute(DuplicationMethod method) { Method = method; }
        public DuplicationMethod Method { get; }
    }
}
