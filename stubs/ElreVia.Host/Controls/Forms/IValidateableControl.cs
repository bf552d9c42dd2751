// Stand-in for the IDE's control of a wizard page that checks its input (parts write Core.Control.Forms, which would clash with the Control type; Controls.Forms is used).
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Forms
{
    public interface IValidateableControl
    {
        bool Validate(ref string stMessage, ref Control failedControl);
    }
}
