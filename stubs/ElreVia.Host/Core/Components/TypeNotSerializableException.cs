// Stand-in for the IDE's exception of an archive writer that meets a type the target profile does
// not know (PELTELOR.ElreVia.Core.Components).
using System;

namespace PELTELOR.ElreVia.Core.Components
{
    public class TypeNotSerializableException : Exception
    {
        public TypeNotSerializableException(Guid typeGuid)
            : base("The type " + typeGuid.ToString("B") + " cannot be stored for the profile.")
        {
            TypeGuid = typeGuid;
        }

        public Guid TypeGuid { get; }
    }
}
