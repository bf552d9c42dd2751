using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.InputAssistant;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Extension interface of <see cref="ICFCItem4"/> adding attribute ElementGroupId, the statements property and IsPartOfAGroup property
    /// </summary>
    [ReleasedInterface]
    public interface ICFCItem5 : ICFCItem4
    {
        /// <summary>
		/// Get the full, specific, explicit and not implicit content of the statements section
        /// </summary>
        string FullStatementsNotImplicit { get; }

        /// <summary>
        /// Gets / sets the id of the group this item belongs to or null if the item
        /// doesn't belong to any group.
        /// </summary>
        Guid? ElementGroupId { get; set; }

        /// <summary>
        /// Gets wether the item belongs to a group.
        /// </summary>
        bool IsPartOfAGroup { get; }
	}
}
