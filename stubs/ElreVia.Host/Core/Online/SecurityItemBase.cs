// Stand-in for the IDE's base of device security items (PELTELOR.ElreVia.Core.Online).
namespace PELTELOR.ElreVia.Core.Online
{
    public class SecurityItemBase : ISecurityItem
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
