using PELTELOR.ElreVia.Core.Options;

namespace LicenseManager
{
	/// <summary>
	/// The licence manager's options: the last choices of the selection wizard and whether licence
	/// servers are listed.
	/// </summary>
	internal static class OptionsHelper
	{
		private const string SUB_KEY = "{2D86593E-5F3B-4291-B3DD-AC726AAED6B6}";
		private const string DISPLAY_SERVERS = "DisplayServers";
		private const string WORKSTATION_CHECKED = "WorkstationChecked";
		private const string DEVICE_CHECKED = "DeviceChecked";
		private const string DONGLE_CHECKED = "DongleChecked";
		private const string SOFTCONTAINER_CHECKED = "SoftcontainerChecked";

		/// <summary>
		/// Licence servers in the network are listed only when this is on (default off).
		/// </summary>
		public static bool DisplayServers
		{
			get { return GetBool( DISPLAY_SERVERS, false ); }
			set { OptionKey[DISPLAY_SERVERS] = value; }
		}

		/// <summary>
		/// Workstation and dongle are the first choices of the wizard.
		/// </summary>
		public static bool WorkstationChecked
		{
			get { return GetBool( WORKSTATION_CHECKED, true ); }
			set { OptionKey[WORKSTATION_CHECKED] = value; }
		}

		public static bool DeviceChecked
		{
			get { return GetBool( DEVICE_CHECKED, false ); }
			set { OptionKey[DEVICE_CHECKED] = value; }
		}

		public static bool DongleChecked
		{
			get { return GetBool( DONGLE_CHECKED, true ); }
			set { OptionKey[DONGLE_CHECKED] = value; }
		}

		public static bool SoftcontainerChecked
		{
			get { return GetBool( SOFTCONTAINER_CHECKED, false ); }
			set { OptionKey[SOFTCONTAINER_CHECKED] = value; }
		}

		private static bool GetBool( string name, bool defaultValue )
		{
			return OptionKey.HasValue( name, typeof( bool ) ) ? (bool)OptionKey[name] : defaultValue;
		}

		private static IOptionKey OptionKey => APEnvironment.OptionStorage.GetRootKey( OptionRoot.User ).CreateSubKey( SUB_KEY );
	}
}
