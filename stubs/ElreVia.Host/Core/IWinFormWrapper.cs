// Stand-in for the IDE's wrapper of a Windows Forms window (PELTELOR.ElreVia.Core), e.g. the frame
// form that dialogs take as owner. The parts name it through PELTELOR.ElreVia.Core only.
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Core
{
    public interface IWinFormWrapper : IWin32Window
    {
        Form Form { get; }
    }
}
