// Stand-in for the IDE's view interfaces (PELTELOR.ElreVia.Core.Views).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Core.Views
{
    [Flags]
    public enum DockingPosition { None = 0, Left = 1, Right = 2, Top = 4, Bottom = 8, Float = 16, Document = 32 }

    public interface IView
    {
        Control Control { get; }
        Control[] Panes { get; }
        string Caption { get; }
        string Description { get; }
        Icon SmallIcon { get; }
        Icon LargeIcon { get; }
        DockingPosition DefaultDockingPosition { get; }
        DockingPosition PossibleDockingPositions { get; }
        bool CanExecuteStandardCommand(Guid commandGuid);
        void ExecuteStandardCommand(Guid commandGuid);
    }

    /// <summary>Marks a view that is disposed when its window closes.</summary>
    public interface ICloseViewOnClose { }

    /// <summary>An entry of the Views menu.</summary>
    public interface IViewFactory
    {
        string Name { get; }
        string Description { get; }
        Icon SmallIcon { get; }
        Icon LargeIcon { get; }
        IView Create();
    }

    public interface IEditorView : IView { }
}
