// Stand-in for the IDE's interface of objects with a display name of their own (PELTELOR.ElreVia.Core.Objects).
namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IHasLocalizedDisplayName
    {
        string LocalizedDisplayName { get; }
    }
}
