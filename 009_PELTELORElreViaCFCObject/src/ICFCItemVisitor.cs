using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
	/// <summary>
	/// Interface for a visitor acting on CFC items
	/// </summary>
    [ReleasedInterface]
	public interface ICFCItemVisitor
	{
		/// <summary>
		/// Visits a CFC implementation object
		/// </summary>
		/// <param name="impl">the CFC implementation object to visit</param>
		void Visit(ICFCImplementationObject impl);

		/// <summary>
		/// Visits a CFC element
		/// </summary>
		/// <param name="item">the CFC element to visit</param>
		void Visit(ICFCElement item);

		/// <summary>
		/// Visits a CFC text
		/// </summary>
		/// <param name="item">the CFC text to visit</param>
		void Visit(ICFCText item);

		/// <summary>
		/// Visits a CFC pin
		/// </summary>
		/// <param name="item">the CFC pin to visit</param>
		void Visit(ICFCPin item);

		/// <summary>
		/// Visits a CFC connection
		/// </summary>
		/// <param name="item">the CFC connection to visit</param>
		void Visit(ICFCConnection item);

        /// <summary>
        /// Visits a CFC parameter
        /// </summary>
        /// <param name="item">the CFC parameter to visit</param>
        void Visit(ICFCParameter item);
	}

    /// <summary>
    /// Extension of <see cref="ICFCItemVisitor"/>
    /// </summary>
    [ReleasedInterface]
    public interface ICFCItemVisitor2 : ICFCItemVisitor
    {
        /// <summary>
        /// Visits a CFC page
        /// </summary>
        /// <param name="item">the CFC page to visit</param>
        void Visit(ICFCPage item);
    }
}
