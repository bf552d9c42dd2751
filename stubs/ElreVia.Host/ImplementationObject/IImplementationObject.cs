// Stand-in for the IDE's implementation part of a POU object (PELTELOR.ElreVia.ImplementationObject); declaration only.
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ImplementationObject
{
    public interface IImplementationObject : IEmbeddedObject
    {
        /// <summary>The object that holds this implementation.</summary>
        IObject OwnerObject { get; set; }

        /// <summary>The implementation text as the language model takes it.</summary>
        string GetImplementationSnippet();

        /// <summary>Declarations the implementation adds to its owner's interface, or null.</summary>
        string GetDeclarationSnippet();
    }
}
