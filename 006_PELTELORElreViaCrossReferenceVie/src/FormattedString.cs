using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.CrossReferenceView
{
	/// <summary>
	/// A single-line text in pieces with their own font style and colour, e.g. a code snippet
	/// with the match in bold.
	/// </summary>
	internal class FormattedString
	{
		private readonly List<IFormattedStringToken> _tokens;

		public FormattedString(List<IFormattedStringToken> tokens)
		{
			_tokens = tokens ?? new List<IFormattedStringToken>();
		}

		public static FormattedString CreateInstance(string st)
		{
			return new FormattedString(new List<IFormattedStringToken> { new StringToken(st) });
		}

		internal IEnumerable<IFormattedStringToken> Tokens
		{
			get { return _tokens; }
		}

		/// <summary>
		/// The text without formatting.
		/// </summary>
		public string PlainString
		{
			get
			{
				var sb = new StringBuilder();
				foreach (StringToken token in _tokens.OfType<StringToken>())
					sb.Append(token.Text);
				return sb.ToString();
			}
		}

		/// <summary>
		/// The widths of the plain text before nPos and of the nLength characters from there, as
		/// drawn with the tokens' styles.
		/// </summary>
		public void MeasureSubstrings(Font font, int nPos, int nLength, out int nPrefixWidth, out int nSubstringWidth)
		{
			var widths = new List<int>();
			Font current = font;
			foreach (IFormattedStringToken token in _tokens)
				widths.AddRange(token.MeasureString(ref current));
			if (!ReferenceEquals(current, font))
				current.Dispose();
			nPrefixWidth = widths.Take(nPos).Sum();
			nSubstringWidth = widths.Skip(nPos).Take(nLength).Sum();
		}

		/// <summary>
		/// Draws the pieces one after the other from the left of the bounds.
		/// </summary>
		public void DrawText(Graphics g, ref Rectangle bounds, ref Font font, ref Color foreColor, TextFormatFlags flags)
		{
			foreach (IFormattedStringToken token in _tokens)
				token.DrawText(g, ref bounds, ref font, ref foreColor, flags);
		}

		public override string ToString()
		{
			return PlainString;
		}
	}
}
