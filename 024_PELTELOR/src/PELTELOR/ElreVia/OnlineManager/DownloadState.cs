using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// Where a download step stands between frames: the step's own state object, and the node to
	/// remove from its parent when the frame filled up before the node was complete.
	/// </summary>
	internal class DownloadState
	{
		public DownloadState()
		{
			Reset();
		}

		public object State { get; set; }

		public IComplexNodeWriter Parent { get; set; }

		public int NodeToDelete { get; set; }

		public void Reset()
		{
			State = null;
			Parent = null;
			NodeToDelete = -1;
		}
	}
}
