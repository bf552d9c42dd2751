using System.Text;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.OnlineManager
{
	internal static class CommonHelper
	{
		/// <summary>User and group names go to the device in UTF-8.</summary>
		internal static Encoding GetUserAndGroupEncoding(IOnlineDevice device)
		{
			return Encoding.UTF8;
		}
	}
}
