// Stand-in for the IDE's searchable text block of find and replace (PELTELOR.ElreVia.Core.Objects):
// a text with the position id and offset of each of its characters' lines.
namespace PELTELOR.ElreVia.Core.Objects
{
    public class SearchableTextBlock
    {
        public string Text { get; set; }

        public long[] PositionIds { get; set; }

        public int[] PositionOffsets { get; set; }
    }
}
