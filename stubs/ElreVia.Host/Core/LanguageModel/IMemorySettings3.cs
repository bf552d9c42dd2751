// Stand-in for the IDE's memory settings of an application (PELTELOR.ElreVia.Core.LanguageModel);
// declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IMemorySettings3
    {
        bool BitWordAddressing { get; }
    }
}
