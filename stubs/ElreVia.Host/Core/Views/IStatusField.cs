// Stand-in for the IDE's status bar fields (PELTELOR.ElreVia.Core.Views): a registered field is shown
// in the main window's status bar while Visible; a double-click runs its command.
using System.Drawing;
using PELTELOR.ElreVia.Core.Commands;

namespace PELTELOR.ElreVia.Core.Views
{
    public interface IStatusField
    {
        bool Visible { get; }
        int Width { get; }
        ICommand DoubleClickCommand { get; }
    }

    public interface ITextStatusField : IStatusField
    {
        string Text { get; }
        Color ForeColor { get; }
        Color BackColor { get; }
    }

    public interface IHasToolTip
    {
        string ToolTipText { get; }
    }
}
