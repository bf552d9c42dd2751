/*
 * Defines a piece of formatted text that reports whether it carries text, measures itself with a
 * font into an int array, and draws itself.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.CrossReferenceView
{
    internal interface IFormattedStringToken
    {
        bool HasStringRepresentation { get; }
        int[] MeasureString(ref Font font);

        void DrawText(Graphics g, ref Rectangle bounds, ref Font font, ref Color foreColor, TextFormatFlags flags);
    }
}
