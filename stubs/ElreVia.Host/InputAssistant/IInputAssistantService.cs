// Stand-in for the IDE's input assistant service (PELTELOR.ElreVia.InputAssistant): offers the items
// of the categories for the object and returns the chosen one (null: cancelled).
using System;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.InputAssistant
{
    public interface IInputAssistantService
    {
        string Invoke(IInputAssistantCategory[] categories, object formatRaw, object formatHex, object formatIEC, object formatUserDefined, object formatter,
            int nProjectHandle, Guid objectGuid, IWin32Window owner);
    }
}
