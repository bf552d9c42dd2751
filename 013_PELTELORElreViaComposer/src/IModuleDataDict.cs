using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Dictionary of module data elements.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleDataDict : IModuleDataElem
    {
        /// <summary>Gets the number of child items.</summary>
        int NumElems { get; }
        /// <summary>Gets an item at a key or null if does not exist.</summary>
        IModuleDataElem Get(string stName);
        /// <summary>Returns all contained items.</summary>
        ICollection<KeyValuePair<string, IModuleDataElem>> Elems { get; }
    }

    /// <summary>
    /// Writable dictionary of module data elements.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleDataDictW : IModuleDataDict
    {
        /// <summary>Sets the item at a key.</summary>
        void Set(string stName, IModuleDataElem elem);
        /// <summary>Inserts an item at a key.</summary>
        void Insert(string stName, IModuleDataElem elem);
        /// <summary>Removes the item at a key.</summary>
        bool Remove(string stName);
        /// <summary>Removes all items.</summary>
        void Clear();
    }
}
