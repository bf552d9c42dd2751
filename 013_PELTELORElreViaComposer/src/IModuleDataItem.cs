using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Single value of module data.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleDataItem : IModuleDataElem
    {
        /// <summary>Returns the value of this item. The type is either <see cref="bool"/>, <see cref="long"/>, <see cref="string"/>, <see cref="double"/> or <see cref="DateTime"/>.</summary>
        object Value { get; }
    }
}
