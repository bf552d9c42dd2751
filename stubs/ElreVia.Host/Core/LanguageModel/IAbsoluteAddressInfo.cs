// Stand-in for the IDE's absolute address of a watched expression (PELTELOR.ElreVia.Core.LanguageModel);
// declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IAbsoluteAddressInfo : IAddressInfo
    {
        int Area { get; }
        int Offset { get; }
    }
}
