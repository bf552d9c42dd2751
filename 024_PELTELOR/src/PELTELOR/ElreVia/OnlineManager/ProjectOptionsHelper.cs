namespace PELTELOR.ElreVia.OnlineManager
{
	internal static class ProjectOptionsHelper
	{
		/// <summary>
		/// When the project sources go to the device; 0 means never (no source download is
		/// configured here).
		/// </summary>
		internal static int SourceDownloadTiming { get; set; }
	}
}
