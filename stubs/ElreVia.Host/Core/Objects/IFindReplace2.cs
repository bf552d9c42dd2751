// Stand-in for the IDE's find and replace interface, version 2 (PELTELOR.ElreVia.Core.Objects): the
// blocks of a part of the text; declaration only.
namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IFindReplace2 : IFindReplace
    {
        SearchableTextBlock[] GetSearchableTextBlocks(long nPosition, int nLength);
    }
}
