// Stand-in for the IDE's information property of an application object (version, author,
// description) (PELTELOR.ElreVia.Core.Objects); declaration only.
namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IApplicationInfoObjectProperty : IObjectProperty
    {
        bool ContainsValue(string stName);
        object GetValue(string stName);
    }
}
