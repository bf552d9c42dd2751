// Stand-in for the IDE's option editor (a page of the Options dialog).
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Core.Options
{
    public interface IOptionEditor
    {
        OptionRoot OptionRoot { get; }
        string Name { get; }
        string Description { get; }
        Icon SmallIcon { get; }
        Icon LargeIcon { get; }
        Control CreateControl();
        bool Save(Control control, ref string stMessage, ref Control failedControl);
    }
}
