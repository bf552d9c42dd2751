using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Extension of <see cref="ICFCPin"/> for pins allowing user defined input values and variable access.
    /// </summary>
    [ReleasedInterface]
    public interface ICFCDefinedInputValuePin : ICFCPin
    {
        /// <summary>
		///   Gets whether this pin has got a defined input value
		///   or not.
		/// </summary>
		///
        bool HasDefinedInputValue { get; }

		/// <summary>
		///   Gets and sets the defined input value of the pin.
		/// </summary>
		///
		string DefinedInputValue { get; set; }

        /// <summary>
        /// Gets and sets the variable access of the pin.
        /// </summary>
        ProcessValueAccess Access { get; set; }
		
	}
}
