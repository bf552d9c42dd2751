// Stand-in for the IDE's factory of a language's implementation part (PELTELOR.ElreVia.ImplementationObject):
// a new POU gets its body in that language.
namespace PELTELOR.ElreVia.ImplementationObject
{
    public interface IImplementationObjectFactory
    {
        /// <summary>The language, as the user picks it.</summary>
        string Name { get; }
        IImplementationObject Create();
    }
}
