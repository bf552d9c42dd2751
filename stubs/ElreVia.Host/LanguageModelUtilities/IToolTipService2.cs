// Stand-in for the IDE's tooltip service, version 2; declaration only.
namespace PELTELOR.ElreVia.LanguageModelUtilities
{
    public interface IToolTipService2
    {
    }
}
