// Stand-in for the IDE's view interfaces (PELTELOR.ElreVia.Core.Views).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Core.Views
{
    [Flags]
    public enum DockingPosition
    {
        None = 0, Left = 1, Right = 2, Top = 4, Bottom = 8, Float = 16, Document = 32,
        Floating = Float,
        TopAutoHideVisible = 64, BottomAutoHideVisible = 128,
        AllDocking = Left | Right | Top | Bottom | Float | TopAutoHideVisible | BottomAutoHideVisible
    }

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

    public interface IEditorView : IView
    {
        /// <summary>The object being edited.</summary>
        Objects.IEditor Editor { get; }
        /// <summary>The selection as a combined position (position id and offset) and a length.</summary>
        void GetSelection(out long nPosition, out int nLength);
        void Select(long nPosition, int nLength);
        /// <summary>Less than, equal to or greater than 0 as the first position lies before, at or after the second.</summary>
        int ComparePositions(long nPosition1, long nPosition2);
    }
}
