namespace PELTELOR.ElreVia.LibManObject
{
	using System.Collections.Generic;
	using PELTELOR.ElreVia.Core.LanguageModel;

	public interface ILibManObject11 : ILibManObject9
	{
		/// <summary>
		/// The parameter values set for a library (by display name), empty if there are none.
		/// </summary>
		Dictionary<string, IExpression> GetParameterValues(string stLibrary);

		/// <summary>
		/// The libraries that have parameter values.
		/// </summary>
		IEnumerable<string> GetAllLibrariesWithParameterValues();
	}
}
