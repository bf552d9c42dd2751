using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// List of module data elements.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleDataList : IModuleDataElem
    {
        /// <summary>Gets the number of child items.</summary>
        int NumElems { get; }
        /// <summary>
        /// Returns the item at the given index.
        /// </summary>
        IModuleDataElem Get(int i);
        /// <summary>
        /// All contained items in list order.
        /// </summary>
        IList<IModuleDataElem> Elems { get; }
    }

    /// <summary>
    /// Writable list of module data elements.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleDataListW : IModuleDataList
    {
        /// <summary>Sets the item at an index.</summary>
        void Set(int i, IModuleDataElem elem);
        /// <summary>Inserts an item at an index.</summary>
        void Insert(int i, IModuleDataElem elem);
        /// <summary>Removes the item at an index.</summary>
        void Remove(int i);
        /// <summary>Removes all items.</summary>
        void Clear();
    }
}
