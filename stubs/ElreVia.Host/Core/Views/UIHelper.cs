// Stand-in for the IDE's user interface helper: the focused control chain of the active form.
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Core.Views
{
    public static class UIHelper
    {
        /// <summary>The focused control, or the nearest control above it, that implements T; null if none.</summary>
        public static T GetFirstFocusedUiElement<T>() where T : class
        {
            Form form = Form.ActiveForm;
            Control control = form;
            while (control is ContainerControl container && container.ActiveControl != null)
                control = container.ActiveControl;
            for (; control != null; control = control.Parent)
                if (control is T found)
                    return found;
            return null;
        }
    }
}
