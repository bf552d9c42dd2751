// Stand-in for the IDE's key of an option set.
namespace PELTELOR.ElreVia.Core.Options
{
    public interface IOptionKey
    {
        string Name { get; }
        IOptionKey CreateSubKey(string stName);
        /// <summary>The sub key, or null if it does not exist.</summary>
        IOptionKey OpenSubKey(string stName);
        bool HasValue(string stName, System.Type type);
        object this[string stName] { get; set; }
    }
}
