// Stand-in for the IDE's converter of projects of other formats (the former library format); none are registered here.
namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IProjectConverter
    {
    }
}
