// Stand-in for the IDE's generic diff view (PELTELOR.ElreVia.ProjectCompare): a list of the rows of the
// content provider, the differing ones marked with "<>".
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.ProjectCompare
{
    [TypeGuid("{8d2c4e61-7a3b-4f90-b5c8-1e6d9a0f3c72}")]
    public class DiffGenericViewer : IDiffGenericViewer
    {
        private readonly ListView _list = new ListView { View = View.Details, Dock = DockStyle.Fill, FullRowSelect = true };

        public Control Control => _list;

        /// <summary>The number of rows whose left and right values differ.</summary>
        public int DifferenceCount { get; private set; }

        public void Initialize(IDiffGenericContentProvider contentProvider, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties, string stLeftLabel, string stRightLabel)
        {
            _list.Columns.Clear();
            _list.Items.Clear();
            _list.Columns.Add("");
            _list.Columns.Add("");
            _list.Columns.Add(stLeftLabel ?? "Left");
            _list.Columns.Add(stRightLabel ?? "Right");
            DifferenceCount = 0;
            foreach (DiffGenericRow row in contentProvider.GetRows().ToList())
            {
                string stLeft = row.Left ?? string.Empty, stRight = row.Right ?? string.Empty;
                bool bDiffers = bIgnoreWhitespace ? string.Join("", stLeft.Split()) != string.Join("", stRight.Split()) : stLeft != stRight;
                if (bDiffers)
                    DifferenceCount++;
                _list.Items.Add(new ListViewItem(new[] { bDiffers ? "<>" : "", row.Name, stLeft, stRight }));
            }
        }
    }
}
