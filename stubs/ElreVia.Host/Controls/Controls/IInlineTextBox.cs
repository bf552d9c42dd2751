// Stand-in for the vendor text editor's inline box (a box painted after a line, e.g. a
// monitored value).
using System.Drawing;

namespace PELTELOR.ElreVia.Controls.Controls
{
    public interface IInlineTextBox
    {
        int Line { get; }
        void Release();
        bool IsReleased();
        int CalculateWidth(Graphics gfx);
        void Paint(Graphics gfx, int x, int y, int nHeight, Color backgroundColor);
    }
}
