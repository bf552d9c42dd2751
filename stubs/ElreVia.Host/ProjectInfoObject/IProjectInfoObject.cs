// Stand-in for the IDE's project information object interface (title, version, company and further values of a project).
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ProjectInfoObject
{
    public interface IProjectInfoObject : IObject
    {
        bool ContainsValue(string stName);

        /// <summary>The value, or null if there is none.</summary>
        object GetValue(string stName);

        void SetValue(string stName, object value);

        void RemoveValue(string stName);

        string[] GetValueNames();
    }
}
