/*
 * A formatted-string token that has no text and takes no width. Drawing it only sets the ref
 * foreColor, so the tokens drawn after it use its colour.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.CrossReferenceView
{
	/// <summary>
	/// Changes the text colour of the pieces that follow.
	/// </summary>
	internal class ColorToken : IFormattedStringToken
	{
		public ColorToken(Color color)
		{
			Color = color;
		}

		public Color Color { get; }

		public bool HasStringRepresentation
		{
			get { return false; }
		}

		public int[] MeasureString(ref Font font)
		{
			return new int[0];
		}

		public void DrawText(Graphics g, ref Rectangle bounds, ref Font font, ref Color foreColor, TextFormatFlags flags)
		{
			foreColor = Color;
		}
	}
}
