// Stand-in for the IDE's namespace PELTELOR.ElreVia.MessageService: 003 and 007 import it and use
// none of its types, so this marker only makes the namespace exist.
namespace PELTELOR.ElreVia.MessageService
{
    internal static class MessageServiceNamespace { }
}
