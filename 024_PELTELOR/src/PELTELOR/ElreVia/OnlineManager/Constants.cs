using System;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>Runtime versions from which the device offers a service.</summary>
	internal static class Constants
	{
		/// <summary>Sessions with a full login after the session is created.</summary>
		internal static readonly Version RTS_VERSION_35160 = new Version(3, 5, 16, 0);

		/// <summary>Dynamic modules in a download.</summary>
		internal static readonly Version RTS_VERSION_3570 = new Version(3, 5, 7, 0);
	}
}
