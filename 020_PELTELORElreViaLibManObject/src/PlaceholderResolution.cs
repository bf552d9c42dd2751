namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using PELTELOR.ElreVia.Core.Device;
	using PELTELOR.ElreVia.Core.TargetSettings;

	/// <summary>
	/// The placeholders a target knows, with the libraries they resolve to (the settings of the section
	/// "library-management\placeholder-libraries" of the target settings; none without a target).
	/// </summary>
	internal class PlaceholderResolution
	{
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

		/// <summary>
		/// The target settings of the device above the object; null outside a device.
		/// </summary>
		internal static ITargetSettings GetTargetSettingsOfDevice(int nProjectHandle, Guid objectGuid)
		{
			IDeviceIdentification deviceId = Common.GetDeviceIdentification(Common.GetParentDeviceObject(nProjectHandle, objectGuid));
			return deviceId != null ? APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(deviceId) : null;
		}

		/// <summary>
		/// One setting a placeholder: "library-management\placeholder-libraries\NAME" = "Title, Version (Company)".
		/// </summary>
		private static Dictionary<string, string> GetResolutions(ITargetSettings targetSettings)
		{
			var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			ITargetSection section = targetSettings?.Sections?["library-management"]?.SubSections?["placeholder-libraries"];
			if (section?.Settings == null)
				return result;
			foreach (ITargetSetting setting in section.Settings)
			{
				if (!string.IsNullOrEmpty(setting.Value))
					result[setting.Name.Trim()] = setting.Value.Trim();
			}
			return result;
		}
	}
}
