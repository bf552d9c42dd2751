/*
 * Full reflection names of the attributes, kept as constants so they can be compared as text.
 */
namespace ELREVIA.AssemblyAnalyzer
{
	/// <summary>
	/// Full names of the framework attributes the analyzer reads.
	/// </summary>
	internal static class Constants
	{
		public const string TYPENAME_COMPANY = "System.Reflection.AssemblyCompanyAttribute";
		public const string TYPENAME_COPYRIGHT = "System.Reflection.AssemblyCopyrightAttribute";
		public const string TYPENAME_DESC = "System.Reflection.AssemblyDescriptionAttribute";
		public const string TYPENAME_PRODUCT = "System.Reflection.AssemblyProductAttribute";
		public const string TYPENAME_TITLE = "System.Reflection.AssemblyTitleAttribute";
		public const string TYPENAME_TRADEMARK = "System.Reflection.AssemblyTrademarkAttribute";
		/// <summary>
		/// These two apply to parameters rather than to the assembly.
		/// </summary>
		public const string TYPENAME_DEFAULT_PARAM_VALUE = "System.Runtime.InteropServices.DefaultParameterValueAttribute";
		public const string TYPENAME_OPTIONAL = "System.Runtime.InteropServices.OptionalAttribute";
	}
}
