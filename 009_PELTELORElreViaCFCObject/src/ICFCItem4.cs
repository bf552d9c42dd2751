using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.InputAssistant;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Extension interface of <see cref="ICFCItem3"/> containing the execution order property
    /// </summary>
    [ReleasedInterface]
    public interface ICFCItem4 : ICFCItem3
    { 
        /// <summary>
        /// Gets if this item has an execution order that is not detached
        /// </summary>
        /// <value> True if item has execution order that is not detached.</value>
        bool HasExecutionOrder
        { get; }
    }
}
