// Stand-in for the IDE's address of a structure member (PELTELOR.ElreVia.Core.LanguageModel);
// declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ICompoAddressInfo : IAddressInfo
    {
        IAddressInfo Base { get; }
    }
}
