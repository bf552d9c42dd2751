// Stand-in for the IDE's POU object interface (PELTELOR.ElreVia.POUObject): a program, function
// block or function with its declaration (Interface) and implementation.
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ImplementationObject;
using PELTELOR.ElreVia.VarDeclObject;

namespace PELTELOR.ElreVia.POUObject
{
    public interface IPOUObject : IObject
    {
        IVarDeclObject Interface { get; }
        /// <summary>Setting it takes over the body of the implementation object given.</summary>
        IImplementationObject Implementation { get; set; }
    }
}
