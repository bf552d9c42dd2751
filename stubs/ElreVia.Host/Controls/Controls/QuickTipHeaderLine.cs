// Stand-in for the IDE's quick tip header line.
using System.Drawing;

namespace PELTELOR.ElreVia.Controls.Controls
{
    public class QuickTipHeaderLine
    {
        public QuickTipHeaderLine(string stText, FontStyle fontStyle)
        {
            Text = stText;
            FontStyle = fontStyle;
        }

        public string Text { get; }
        public FontStyle FontStyle { get; }
    }
}
