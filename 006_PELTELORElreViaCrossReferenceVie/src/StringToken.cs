using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.CrossReferenceView
{
	/// <summary>
	/// A piece of text of a formatted string.
	/// </summary>
	internal class StringToken : IFormattedStringToken
	{
		private const TextFormatFlags MEASURE_FLAGS = TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine;

		public StringToken(string st)
		{
			Text = st ?? string.Empty;
		}

		public string Text { get; }

		public bool HasStringRepresentation
		{
			get { return true; }
		}

		/// <summary>
		/// The width of each character, so that a part of the text can be measured.
		/// </summary>
		public int[] MeasureString(ref Font font)
		{
			var widths = new int[Text.Length];
			int previous = 0;
			for (int i = 0; i < Text.Length; i++)
			{
				int width = Width(Text.Substring(0, i + 1), font);
				widths[i] = width - previous;
				previous = width;
			}
			return widths;
		}

		public void DrawText(Graphics g, ref Rectangle bounds, ref Font font, ref Color foreColor, TextFormatFlags flags)
		{
			if (Text.Length == 0)
				return;
			TextRenderer.DrawText(g, Text, font, bounds, foreColor, flags | TextFormatFlags.NoPrefix);
			int width = Width(Text, font);
			bounds.X += width;
			bounds.Width -= width;
		}

		/// <summary>
		/// Measured between "&lt;" and "&gt;" so that leading and trailing blanks count.
		/// </summary>
		private static int Width(string st, Font font)
		{
			return TextRenderer.MeasureText("<" + st + ">", font, Size.Empty, MEASURE_FLAGS).Width - TextRenderer.MeasureText("<>", font, Size.Empty, MEASURE_FLAGS).Width;
		}
	}
}
