using System.Drawing;

namespace PELTELOR.ElreVia.IECTextEditor
{
	/// <summary>
	/// The colours of the monitoring and flow control boxes.
	/// </summary>
	public class ThemeHelper
	{
		public Color MonitoringForegroundColor { get; set; } = Color.Black;

		public Color MonitoringBackgroundColor { get; set; } = Color.FromArgb(255, 255, 225);

		public Color FlowControlForegroundColor { get; set; } = Color.Black;

		public Color FlowControlBackgroundColor { get; set; } = Color.FromArgb(200, 255, 200);
	}
}
