/*
 * Gives typed access to the editor's localized strings: each property looks up its key in one
 * shared ResourceManager, created on first use, for the culture held in Culture.
 */
using System.Globalization;
using System.Resources;

namespace PELTELOR.ElreVia.TaskConfigEditor
{
	/// <summary>
	/// The localized strings (Resources.resx) of the task configuration editor.
	/// </summary>
	internal class Resources
	{
		private static ResourceManager s_resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				// Created on the first property read and then reused by every later lookup.
				if (s_resourceManager == null)
					s_resourceManager = new ResourceManager("PELTELOR.ElreVia.TaskConfigEditor.Resources", typeof(Resources).Assembly);
				return s_resourceManager;
			}
		}

		/// <summary>
		/// When null, ResourceManager uses the current UI culture; a key missing from the resources
		/// yields null.
		/// </summary>
		internal static CultureInfo Culture { get; set; }

		internal static string TabnameTaskConfigRoot { get { return ResourceManager.GetString("TabnameTaskConfigRoot", Culture); } }

		internal static string TabNameSysEvents { get { return ResourceManager.GetString("TabNameSysEvents", Culture); } }

		internal static string TabNameMonitor { get { return ResourceManager.GetString("TabNameMonitor", Culture); } }

		internal static string TabVariableUsage { get { return ResourceManager.GetString("TabVariableUsage", Culture); } }

		internal static string TabTaskGroups { get { return ResourceManager.GetString("TabTaskGroups", Culture); } }

		internal static string ConfiguredCycleTimeNotApplicable { get { return ResourceManager.GetString("ConfiguredCycleTimeNotApplicable", Culture); } }
	}
}
