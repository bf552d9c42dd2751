// Stand-in for the IDE's implementation object with signature attributes
// (PELTELOR.ElreVia.ImplementationObject); declaration only.
namespace PELTELOR.ElreVia.ImplementationObject
{
    public interface ISignatureAttribute
    {
        /// <summary>Attribute pragmas that the implementation adds to its signature.</summary>
        string SignatureAttributes { get; }
    }
}
