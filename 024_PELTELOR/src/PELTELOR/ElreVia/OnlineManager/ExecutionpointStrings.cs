/*
 * Looks up execution point texts from embedded resources, creating the resource manager on first
 * use.
 */
using System.Globalization;
using System.Resources;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// The localized strings (ExecutionpointStrings.resx) of execution points.
	/// </summary>
	internal class ExecutionpointStrings
	{
		private static ResourceManager s_resourceManager;

		internal static ResourceManager ResourceManager
			=> s_resourceManager ?? (s_resourceManager = new ResourceManager("PELTELOR.ElreVia.OnlineManager.ExecutionpointStrings", typeof(ExecutionpointStrings).Assembly));

		/// <summary>
		/// When null, lookups use the current UI culture.
		/// </summary>
		internal static CultureInfo Culture { get; set; }

		internal static string BPCond_VarUnknown => ResourceManager.GetString("BPCond_VarUnknown", Culture);
	}
}
