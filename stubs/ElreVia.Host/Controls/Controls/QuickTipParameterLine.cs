// Stand-in for the IDE's quick tip parameter line (a row of cells).
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Controls.Controls
{
    public class QuickTipParameterLine
    {
        private readonly List<QuickTipParameterCell> _cells = new List<QuickTipParameterCell>();

        public IList<QuickTipParameterCell> Cells => _cells;

        public void AddParameterCell(QuickTipParameterCell cell) => _cells.Add(cell);
    }
}
