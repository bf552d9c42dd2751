// Stand-in for the IDE's icons of input assistance entries (PELTELOR.ElreVia.Core.LanguageModel);
// declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IIntellisenseIconProvidingService
    {
    }
}
