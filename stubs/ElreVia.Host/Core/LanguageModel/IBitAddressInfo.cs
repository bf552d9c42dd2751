// Stand-in for the IDE's address of a bit in a value (PELTELOR.ElreVia.Core.LanguageModel);
// declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IBitAddressInfo : IAddressInfo
    {
        IAddressInfo Base { get; }
    }
}
