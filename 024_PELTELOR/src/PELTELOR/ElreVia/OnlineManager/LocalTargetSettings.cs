using PELTELOR.ElreVia.Core.TargetSettings;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// Typed accessors for the device settings the online manager reads. Every call looks the
	/// setting up again by its path.
	/// </summary>
	internal static class LocalTargetSettings
	{
		internal static IRegisteredTargetSetting RuntimeVersion
			=> APEnvironment.TargetSettingsProvider.GetSetting("runtime_identification\\version");

		internal static IRegisteredTargetSetting CommunicationBufferSize
			=> APEnvironment.TargetSettingsProvider.GetSetting("onlinemanager\\communication-buffer-size");

		internal static IRegisteredTargetSetting ByteAddressing
			=> APEnvironment.TargetSettingsProvider.GetSetting("codegenerator\\byte-addressing");

		internal static IRegisteredTargetSetting PreservingPersistentVarsLoadingOfflineBootAppSupported
			=> APEnvironment.TargetSettingsProvider.GetSetting("runtime_features\\preserving_persistent_vars_loading_offline_bootapp_supported");
	}
}
