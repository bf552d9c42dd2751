// Stand-in for the IDE's project converter factory (PELTELOR.ElreVia.Core.Objects); declaration only.
namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IProjectConverterFactory
    {
    }
}
