// Stand-in for the IDE's address of an array element (PELTELOR.ElreVia.Core.LanguageModel); declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IArrayAccessAddressInfo : IAddressInfo
    {
        IAddressInfo Base { get; }
        IAddressInfo[] Indexes { get; }
    }
}
