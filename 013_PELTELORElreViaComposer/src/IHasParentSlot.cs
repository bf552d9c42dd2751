using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Object that is placed in a parent slot.
    /// </summary>
    [ReleasedInterface]
    public interface IHasParentSlot
    {
        /// <summary>
        /// Slot object that contains this object.
        /// </summary>
        IModuleSlotObject ParentSlotObject { get; }
    }
}
