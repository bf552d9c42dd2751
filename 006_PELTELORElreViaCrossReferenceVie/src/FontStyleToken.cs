/*
 * Draws no text itself; it replaces the running font with a copy in its style, so the tokens after
 * it measure and draw with that style.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.CrossReferenceView
{
	/// <summary>
	/// Changes the font style of the pieces that follow.
	/// </summary>
	internal class FontStyleToken : IFormattedStringToken
	{
		public FontStyleToken(FontStyle style)
		{
			Style = style;
		}

		public FontStyle Style { get; }

		public bool HasStringRepresentation
		{
			get { return false; }
		}

		public int[] MeasureString(ref Font font)
		{
			font = new Font(font, Style);
			// No widths, because this token adds no characters to the plain text.
			return new int[0];
		}

		public void DrawText(Graphics g, ref Rectangle bounds, ref Font font, ref Color foreColor, TextFormatFlags flags)
		{
			font = new Font(font, Style);
		}
	}
}
