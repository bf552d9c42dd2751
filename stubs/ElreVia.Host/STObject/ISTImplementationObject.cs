// Stand-in for the IDE's structured-text implementation (PELTELOR.ElreVia.STObject).
using PELTELOR.ElreVia.ImplementationObject;
using PELTELOR.ElreVia.TextDocument;

namespace PELTELOR.ElreVia.STObject
{
    public interface ISTImplementationObject : IImplementationObject
    {
        ITextDocument TextDocument { get; }
    }
}
