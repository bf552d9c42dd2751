// Stand-in for the IDE's provider of the text document of an object (PELTELOR.ElreVia.Core.Objects);
// declaration only.
namespace PELTELOR.ElreVia.Core.Objects
{
    public interface ITextDocumentProvider
    {
    }
}
