// Stand-in for the IDE's licensed-software metric item as the licence dialogs show it
// (PELTELOR.ElreVia.LicenseManagement).
using System.Drawing;

namespace PELTELOR.ElreVia.LicenseManagement
{
    public interface IDisplayableLicensedSoftwareMetricsItem
    {
        string Description { get; }
        Icon Icon { get; }
        ulong Size { get; }
        string Unit { get; }
        int SortOrder { get; }
    }
}
