// Stand-in for the IDE's location in the device memory (area and offset)
// (PELTELOR.ElreVia.Core.LanguageModel); declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IDataLocation
    {
        ushort Area { get; }
        int Offset { get; }
    }
}
