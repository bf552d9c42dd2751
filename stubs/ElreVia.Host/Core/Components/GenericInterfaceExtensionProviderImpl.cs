// Stand-in for the IDE's base implementation of the generic interface extension: objects that
// extend it get their events from it (attach, detach, raise); it offers no functions.
using System;
using System.Collections.Generic;
using System.Xml;

namespace PELTELOR.ElreVia.Core.Components
{
    [TypeGuid("{33809B7C-186D-4E6A-B1C1-1954DE476E0C}")]
    public class GenericInterfaceExtensionProviderImpl : IGenericInterfaceExtensionProvider
    {
        private readonly Dictionary<string, GenericEventDelegate> _events = new Dictionary<string, GenericEventDelegate>();

        public void RaiseEvent(string stEvent, XmlDocument eventData)
        {
            if (_events.TryGetValue(stEvent, out GenericEventDelegate callbacks))
                callbacks?.Invoke(eventData);
        }

        public void AttachToEvent(string stEvent, GenericEventDelegate callback)
        {
            _events.TryGetValue(stEvent, out GenericEventDelegate callbacks);
            _events[stEvent] = callbacks + callback;
        }

        public void DetachFromEvent(string stEvent, GenericEventDelegate callback)
        {
            if (_events.TryGetValue(stEvent, out GenericEventDelegate callbacks))
                _events[stEvent] = callbacks - callback;
        }

        public bool IsFunctionAvailable(string stFunction) => false;

        public XmlDocument CallFunction(string stFunction, XmlDocument functionData)
        {
            throw new NotSupportedException(stFunction);
        }
    }
}
