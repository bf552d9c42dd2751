// Stand-in for the IDE's factory of structured-text bodies: the one implementation language of
// the stand-in.
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.ImplementationObject;

namespace PELTELOR.ElreVia.STObject
{
    [TypeGuid("{0b3e6d92-4c7a-4f15-8d2e-9a61c5b7e304}")]
    public class STImplementationObjectFactory : IImplementationObjectFactory
    {
        public string Name => "Structured Text (ST)";

        public IImplementationObject Create() => new STImplementationObject();
    }
}
