using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.IECTextEditor
{
	/// <summary>
	/// The monitoring boxes of one editor: creates a box per watched variable with its online
	/// reference and the editor's zoom, and renews a reference that a download invalidated.
	/// </summary>
	public class InlineMonitoring
	{
		private readonly List<WatchBox> _boxes = new List<WatchBox>();
		private readonly ThemeHelper _themeHelper = new ThemeHelper();

		/// <summary>
		/// The editor's zoom; 1 is 100 %.
		/// </summary>
		public float Zoom { get; set; } = 1f;

		public DisplayMode DisplayMode { get; set; } = DisplayMode.Decimal;

		public IEnumerable<WatchBox> WatchBoxes
		{
			get { return _boxes; }
		}

		public WatchBox AddWatchBox(int nLine, IVarRef varRef, bool bFlowControl)
		{
			IOnlineVarRef onlineVarRef = APEnvironment.OnlineMgr.CreateWatch(varRef);
			WatchBox box = new WatchBox(nLine, varRef, onlineVarRef, DisplayMode, bFlowControl, _themeHelper, this);
			box.ZoomFactor = Zoom;
			_boxes.Add(box);
			return box;
		}

		public IOnlineVarRef ReCreateOnlineVarRefAfterDownload(IOnlineVarRef onlineVarRef, IVarRef varRef)
		{
			if (varRef == null)
				throw new ArgumentNullException("varRef");
			return APEnvironment.OnlineMgr.CreateWatch(varRef);
		}
	}
}
