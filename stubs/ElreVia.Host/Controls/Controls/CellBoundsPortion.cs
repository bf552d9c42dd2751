// Stand-in for the IDE's tree-table control: which part of a cell's bounds is meant.
namespace PELTELOR.ElreVia.Controls.Controls
{
    public enum CellBoundsPortion
    {
        Entire,
        CellValue,
        Icon,
        CellEntire = Entire,
        CellText = CellValue,
        Text = CellValue
    }
}
