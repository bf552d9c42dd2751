// Stand-in for the IDE's device security items (PELTELOR.ElreVia.Core.Online); declaration only.
namespace PELTELOR.ElreVia.Core.Online
{
    public interface ISecurityItem
    {
        string Name { get; set; }
        string Description { get; set; }
    }

    public interface ISecurityItemEditable : ISecurityItem
    {
        string Value { get; set; }
    }
}
