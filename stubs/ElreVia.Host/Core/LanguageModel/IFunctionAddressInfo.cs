// Stand-in for the IDE's address information of a watched function call.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IFunctionAddressInfo : IAddressInfo
    {
        ICompiledType ResultCompiledType { get; }
    }
}
