// Stand-in for the IDE's find and replace interface of objects (PELTELOR.ElreVia.Core.Objects); declaration only.
namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IFindReplace
    {
        SearchableTextBlock[] GetSearchableTextBlocks();

        void Replace(long nPosition, int nLength, string stReplacement);
    }
}
