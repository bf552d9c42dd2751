// Stand-in for the IDE's address relative to a stack frame (PELTELOR.ElreVia.Core.LanguageModel);
// declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IStackRelativeAddressInfo3 : IAddressInfo
    {
        ulong BasePointer { get; set; }
    }
}
