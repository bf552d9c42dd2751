using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.InputAssistant;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Extension interface of <see cref="ICFCItem2"/> containing new statements property
    /// </summary>
    [ReleasedInterface]
    public interface ICFCItem3 : ICFCItem2     
    {
        /// <summary>
        /// Get the content of the statements section,
        /// only if the item has no errors.
        /// </summary>
        string StatementsNoErrors { get; }
	}
}
