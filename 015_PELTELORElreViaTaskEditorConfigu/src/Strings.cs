/*
 * Looks up the task editor's localized texts from the embedded Strings resources, for Culture or,
 * while Culture is null, the current UI culture.
 */
namespace PELTELOR.ElreVia.TaskEditor.Configuration
{
	using System.Globalization;
	using System.Resources;

	/// <summary>
	/// The localized strings (Strings.resx) of the task editor.
	/// </summary>
	internal class Strings
	{
		private static ResourceManager s_resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (s_resourceManager == null)
					s_resourceManager = new ResourceManager("PELTELOR.ElreVia.TaskEditor.Configuration.Strings", typeof(Strings).Assembly);
				return s_resourceManager;
			}
		}

		internal static CultureInfo Culture { get; set; }

		internal static string ErrTaskGroupNotDefined
		{
			get { return ResourceManager.GetString("ErrTaskGroupNotDefined", Culture); }
		}

		internal static string Get(string stName)
		{
			// A missing resource yields its own name, so the view shows the key rather than
			// nothing; ErrTaskGroupNotDefined has no such fallback.
			return ResourceManager.GetString(stName, Culture) ?? stName;
		}
	}
}
