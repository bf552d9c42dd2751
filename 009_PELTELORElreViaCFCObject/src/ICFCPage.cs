using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
	/// <summary>
	/// Interface for cfc page
	/// </summary>
    [ReleasedInterface]
	public interface ICFCPage : ICFCItem
	{ 

	    /// <summary>
	    /// Get Name of page
	    /// </summary>
		/// <value> The name of the page</value>
		ICFCText Name
		{ get; }

        /// <summary>
        /// Get description of page
        /// </summary>
		/// <value> The description of the page</value>
		ICFCText Description
		{ get; }

		/// <summary>
		/// Get / set the width of the label margin
		/// </summary>
		/// <value> The width of the label margin</value>
		int MarginWidth
		{ get; set; }
	}
}
