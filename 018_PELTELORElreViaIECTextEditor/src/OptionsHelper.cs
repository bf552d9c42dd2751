namespace PELTELOR.ElreVia.IECTextEditor
{
	/// <summary>
	/// The text editor options that inline monitoring reads.
	/// </summary>
	internal static class OptionsHelper
	{
		/// <summary>
		/// The editor font size in points.
		/// </summary>
		internal static float FontSize { get; set; } = 10f;

		/// <summary>
		/// Strings and enumeration names longer than this are cut in the monitoring boxes.
		/// </summary>
		internal static int MonitoringStringLength { get; set; } = 30;

		/// <summary>
		/// Significant digits of REAL and LREAL values in the monitoring boxes.
		/// </summary>
		internal static int MonitoringFloatPrecision { get; set; } = 7;
	}
}
