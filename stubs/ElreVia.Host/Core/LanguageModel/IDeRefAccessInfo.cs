// Stand-in for the IDE's address reached through a pointer (PELTELOR.ElreVia.Core.LanguageModel);
// declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IDeRefAccessInfo : IAddressInfo
    {
        IAddressInfo Base { get; }
    }
}
