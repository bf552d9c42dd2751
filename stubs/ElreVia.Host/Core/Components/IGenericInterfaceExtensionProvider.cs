// Stand-in for the IDE's generic interface extension (PELTELOR.ElreVia.Core.Components): functions
// and events of an object reached by name with XML data, without a compiled interface.
using System.Xml;

namespace PELTELOR.ElreVia.Core.Components
{
    public delegate void GenericEventDelegate(XmlDocument eventData);

    public interface IGenericInterfaceExtensionProvider
    {
        void RaiseEvent(string stEvent, XmlDocument eventData);
        void AttachToEvent(string stEvent, GenericEventDelegate callback);
        void DetachFromEvent(string stEvent, GenericEventDelegate callback);
        bool IsFunctionAvailable(string stFunction);
        XmlDocument CallFunction(string stFunction, XmlDocument functionData);
    }
}
