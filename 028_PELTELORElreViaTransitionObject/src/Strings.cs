/*
 * Looks up localized texts by name in this assembly's embedded Strings resources, for the current
 * UI culture.
 */
using System.Globalization;
using System.Resources;

namespace PELTELOR.ElreVia.TransitionObject
{
	/// <summary>
	/// The texts of the part (Strings.resx).
	/// </summary>
	internal static class Strings
	{
		private static readonly ResourceManager s_resourceManager = new ResourceManager("PELTELOR.ElreVia.TransitionObject.Strings", typeof(Strings).Assembly);

		public static string GetString(string stName)
		{
			// A name absent from the resources gives null.
			return s_resourceManager.GetString(stName, CultureInfo.CurrentUICulture);
		}
	}
}
