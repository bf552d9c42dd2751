/*
 * Memoises two kinds of answer for the life of one context: the four outputs of a placeholder
 * resolution, and whether a placeholder is a device placeholder. Each Get/Put pair builds its key
 * from the same arguments, so a Put followed by a Get with equal arguments returns what was
 * stored. A Get before any matching Put reports a miss.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Caches placeholder resolutions and device placeholder answers for one build.
	/// </summary>
	internal class LibraryResolutionContext : ILibraryResolutionContext
	{
		/// <summary>
		/// Each value is an object[] of result, resolution info, redirected flag and result with
		/// preserved asterisk, in that order; the Get method unpacks it by these positions.
		/// </summary>
		private readonly Dictionary<string, object[]> _resolutions = new Dictionary<string, object[]>();
		private readonly Dictionary<string, bool> _devicePlaceholders = new Dictionary<string, bool>();

		private static string Key(params object[] parts)
		{
			// Parts are lowercased and joined with '|', so keys match regardless of case, and null
			// becomes "<null>". For example (1, g, "Lib", null, true, g2) gives
			// "1|<g>|lib|<null>|true|<g2>".
			return string.Join("|", parts.Select(p => p == null ? "<null>" : p.ToString().ToLowerInvariant()));
		}

		internal bool GetResolvePlaceholderLibraryResult(int nProjectHandle, Guid libManObjectGuid, string stPlaceholderName, string stDefaultResolution, bool bConsiderRedirection, Guid resolverGuid,
			out string stResult, out string stResolutionInfo, out bool bHasBeenRedirected, out string stResultWithPreservedAsterisk)
		{
			if (_resolutions.TryGetValue(Key(nProjectHandle, libManObjectGuid, stPlaceholderName, stDefaultResolution, bConsiderRedirection, resolverGuid), out object[] cached))
			{
				stResult = (string)cached[0];
				stResolutionInfo = (string)cached[1];
				bHasBeenRedirected = (bool)cached[2];
				stResultWithPreservedAsterisk = (string)cached[3];
				return true;
			}
			// On a miss every out value is null or false, and the false return marks the miss.
			stResult = stResolutionInfo = stResultWithPreservedAsterisk = null;
			bHasBeenRedirected = false;
			return false;
		}

		internal void PutResolvePlaceholderLibraryResult(int nProjectHandle, Guid libManObjectGuid, string stPlaceholderName, string stDefaultResolution, bool bConsiderRedirection, Guid resolverGuid,
			string stResult, string stResolutionInfo, bool bHasBeenRedirected, string stResultWithPreservedAsterisk)
		{
			// A later Put with the same key replaces the stored answer.
			_resolutions[Key(nProjectHandle, libManObjectGuid, stPlaceholderName, stDefaultResolution, bConsiderRedirection, resolverGuid)] =
				new object[] { stResult, stResolutionInfo, bHasBeenRedirected, stResultWithPreservedAsterisk };
		}

		internal bool GetIsDevicePlaceholder(int nProjectHandle, Guid libManObjectGuid, string stPlaceholderName, Guid resolverGuid, out bool bDevicePlaceholder)
		{
			return _devicePlaceholders.TryGetValue(Key(nProjectHandle, libManObjectGuid, stPlaceholderName, resolverGuid), out bDevicePlaceholder);
		}

		internal void PutIsDevicePlaceholder(int nProjectHandle, Guid libManObjectGuid, string stPlaceholderName, Guid resolverGuid, bool bDevicePlaceholder)
		{
			_devicePlaceholders[Key(nProjectHandle, libManObjectGuid, stPlaceholderName, resolverGuid)] = bDevicePlaceholder;
		}
	}
}
