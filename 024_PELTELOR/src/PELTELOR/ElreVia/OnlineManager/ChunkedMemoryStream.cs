using System.IO;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>A memory stream for the download tags collected from the frames.</summary>
	internal class ChunkedMemoryStream : MemoryStream
	{
	}
}
