using System;

namespace PELTELOR.ElreVia.OnlineManager
{
	internal static class ConvertHelper
	{
		/// <summary>
		/// "3.5.16.20" gives 0x03051014: one byte per part, major first. Throws for a string that is
		/// no version.
		/// </summary>
		internal static uint ConvertVersionToNumber(string stVersion)
		{
			Version v = new Version(stVersion);
			return ((uint)(byte)v.Major << 24) | ((uint)(byte)v.Minor << 16)
				| ((uint)(byte)Math.Max(v.Build, 0) << 8) | (byte)Math.Max(v.Revision, 0);
		}
	}
}
