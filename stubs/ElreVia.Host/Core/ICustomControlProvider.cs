// Stand-in for the IDE's custom controls of message boxes (PELTELOR.ElreVia.Core): a provider adds a
// panel (e.g. "don't ask again") to a prompt; its sub-controls are read and set by id.
using System.Collections.Generic;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Core
{
    public interface ICustomControlProvider
    {
        Control ControlPanel { get; }
        Control ControlToSelect { get; }
        IList<string> SubControlIDs { get; }
        string GetValue(string stSubControlID, out IList<string> allowedValues);
        void SetValue(string stSubControlID, string stValue);
    }
}
