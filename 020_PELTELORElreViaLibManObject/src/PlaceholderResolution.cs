namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using PELTELOR.ElreVia.Core.TargetSettings;

	/// <summary>
	/// The placeholders a target knows, with the libraries they resolve to ("library-management/placeholder-libraries"
	/// of the target settings; none without a target).
	/// </summary>
	internal class PlaceholderResolution
	{
		internal const string PLACEHOLDER_SETTINGS = "library-management\\placeholder-libraries";

		internal string[] GetPlaceholderNames(ITargetSettings targetSettings)
		{
			return GetResolutions(targetSettings).Keys.ToArray();
		}

		/// <summary>
		/// The display name the target resolves the placeholder to, or null.
		/// </summary>
		internal string ResolvePlaceholder(ITargetSettings targetSettings, string stPlaceholderName)
		{
			GetResolutions(targetSettings).TryGetValue(stPlaceholderName, out string stResolution);
			return stResolution;
		}

		private static Dictionary<string, string> GetResolutions(ITargetSettings targetSettings)
		{
			var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			string stValue = targetSettings?.GetValue(PLACEHOLDER_SETTINGS);
			if (!string.IsNullOrEmpty(stValue))
			{
				foreach (string stEntry in stValue.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				{
					int nPos = stEntry.IndexOf('=');
					if (nPos > 0)
						result[stEntry.Substring(0, nPos).Trim()] = stEntry.Substring(nPos + 1).Trim();
				}
			}
			return result;
		}
	}
}
