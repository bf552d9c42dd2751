// F1 in the main window: context help for the view in front (or the window), through the online
// help service that the component model hands out.
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.HostProgram
{
    public class ContextHelpExtension : IMainWindowExtension
    {
        public void Extend(MainWindow window)
        {
            window.KeyPreview = true;
            window.KeyDown += (s, e) =>
            {
                if (e.KeyCode != Keys.F1)
                    return;
                e.Handled = true;
                window.Guarded(() => OnlineHelpOptions.Service.ShowContextSensitiveHelp((object)Engine.Instance.Frame.ActiveView ?? window));
            };
        }
    }
}
