using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Interface for a CFC Parameter
    /// </summary>
	[ReleasedInterface]
	public interface ICFCParameter : ICFCItem
	{
		/// <summary>
		/// Gets / sets the identifer of the parameter
		/// </summary>
		string Identifier
		{
			// The identifier names the parameter in generated code, so a change here changes what
			// the generated code refers to.
			get;
			set;
		}
		
		/// <summary>
		/// Gets / sets the datatype of the parameter
		/// </summary>
		IType Type
		{
			get;
			set;
		}
		
		/// <summary>
		/// Gets / initial value of the parameter
		/// </summary>
		string InitialValue
		{
			// InitialValue and Value are separate strings; setting one never sets the other.
			get;
			set;
		}
		
		/// <summary>
		/// Gets / value of the parameter
		/// </summary>
		string Value
		{
			get;
			set;
		}
	}
}
