using System.Drawing;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.InputAssistant;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Interface for any CFC item
    /// </summary>
    /// <remarks>
    /// CFC items are Pins, Elements, Texts, Connections, Parameters and Page.
    /// </remarks>
    [ReleasedInterface]
    public interface ICFCItem : PELTELOR.ElreVia.Core.Objects.IGenericObject
    { 
        /// <summary>
        /// Gets / sets the id of this item
        /// </summary>
        /// <value> The id of this item</value>
        long Id
        { get; set; }

        /// <summary>
        /// Gets / sets the owning list of items
        /// </summary>
        /// <value> The owning list of items</value>
        ICFCItemList OwningList
        { get; set; }

        /// <summary>
        /// Gets / sets the bounds of this item
        /// </summary>
        /// <value> The bounds of this item</value>
        Rectangle Bounds
        { get; set; }

		/// <summary>
		/// Get the content of the declarations section of this item,
		/// i.e. declarations of local variables.
		/// </summary>
		string Declarations
		{
			// Declarations may be empty for items that declare no local variables; callers should
			// not treat an empty result as an error.
			get;
		}
		
		/// <summary>
		/// Get the content of the statements section of this item
		/// </summary>
		string Statements
		{ get; }

		/// <summary>
		/// Get the expression of a given index.
		/// </summary>
		/// <remarks>
		/// Index parameter of this method specifies the pin for which the expression shall be returned:
		/// 1st input pin is index 0, 2nd input pin is index 1, etc.
		/// 1st output pin is index 512, 2nd output pin is index 513, etc.
		/// </remarks>
		/// <param name="nIndex">index of pin whose expression shall be given back</param>
		/// <returns>the expression of the pin</returns>
		string GetExpression(int nIndex);

		/// <summary>
		/// Get the content of the item in the form of strings, splitted by newline characters.
		/// Some offsets are calculated on the string before the caret position to provide
		/// easy access to exactly the requested position.
		/// </summary>
		/// <param name="nOffset">Space from beginning of string to the requested position, as it would be gathered by calling Length on the substring</param>
		/// <param name="nLength">Space from beginning of string to the requested position, as it would be gathered by calling Length on the substring</param>
		/// <param name="bWord">The substring of the string before the caret position is actually the word the caret currently is in</param>
		/// <returns>the content of the item as string</returns>
		string GetContentString(ref short nOffset, ref int nLength, bool bWord);

        /// <summary>
        /// Get the input assistant categories to provide for the item. Register variables and elements with input assistant manager before.
        /// </summary>
        IInputAssistantCategory[] InputAssistantCategories { get; }

	    /// <summary>
	    /// Accept a visitor
	    /// </summary>
	    /// <param name="visitor">Visitor to accept</param>
	    /// <seealso cref="ICFCItemVisitor"/>
	    void Accept(ICFCItemVisitor visitor);

        /// <summary>
        /// Raised when an cfc item is changed
        /// </summary>
        /// <value>Handler for the ItemChanged event.</value>
        event CFCItemChangedEventHandler ItemChanged;
	}
}
