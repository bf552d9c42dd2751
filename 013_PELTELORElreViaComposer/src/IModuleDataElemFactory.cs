using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Interface for archivable content of an instance-data object.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleDataElemFactory
    {
        /// <summary>
        /// Creates a single value item; IModuleDataItem limits values to bool, long, string, double
        /// or DateTime.
        /// </summary>
        IModuleDataItem CreateItem(object value);
        /// <summary>
        /// Creates an empty writable list.
        /// </summary>
        IModuleDataListW CreateList();
        /// <summary>
        /// Creates an empty writable dictionary.
        /// </summary>
        IModuleDataDictW CreateDict();
    }
}
