// Stand-in for the IDE's quick tip (hover tooltip) contents: header lines, then a table of
// parameter lines.
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.Controls.Controls
{
    public class QuickTipData
    {
        private readonly List<QuickTipHeaderLine> _headerLines = new List<QuickTipHeaderLine>();
        private readonly List<QuickTipParameterLine> _parameterLines = new List<QuickTipParameterLine>();

        public IList<QuickTipHeaderLine> HeaderLines => _headerLines;

        public IList<QuickTipParameterLine> ParameterLines => _parameterLines;

        public void AddHeaderLine(QuickTipHeaderLine line) => _headerLines.Add(line);

        public void AddParameterLine(QuickTipParameterLine line) => _parameterLines.Add(line);

        public override string ToString() =>
            string.Join("\n", _headerLines.Select(h => h.Text).Concat(_parameterLines.Select(p => string.Join(" | ", p.Cells.Select(c => c.Text)))));
    }
}
