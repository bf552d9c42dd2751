// Stand-in for the IDE's security setting of a device (PELTELOR.ElreVia.Core.Online); declaration only.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core.Online
{
    public interface ISecuritySetting : ISecurityItem
    {
        string Component { get; set; }
        string Key { get; set; }
        IList<ISecurityItem> SelectableItems { get; }
        string SelectableItemValue { get; set; }
        ISecurityItemEditable EditableItem { get; set; }
        bool IsChangedInIDE { get; set; }
    }
}
