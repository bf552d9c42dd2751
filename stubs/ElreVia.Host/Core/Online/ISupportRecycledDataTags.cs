// Stand-in for the IDE's marker of an online application that recycles monitoring data tags
// (PELTELOR.ElreVia.Core.Online); declaration only.
namespace PELTELOR.ElreVia.Core.Online
{
    public interface ISupportRecycledDataTags { }
}
