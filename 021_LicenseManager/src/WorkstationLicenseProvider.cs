using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.CodeMeter;
using PELTELOR.ElreVia.LicenseManagement;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.Utilities;
using System.Net;
using ILicenseInfo = PELTELOR.ElreVia.LicenseManagement.ILicenseInfo;

namespace LicenseManager
{
	/// <summary>
	/// Supplies licence containers and licences for the workstation target from local dongles and
	/// licence servers.
	/// </summary>
	[TypeGuid( "{2D86593E-5F3B-4291-B3DD-AC726AAED6B6}" )]
	public class WorkstationLicenseProvider : ILicenseProvider
	{
		/// <summary>
		/// Check if context target is workstation
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public bool AcceptsTarget( ILicenseContext context )
		{
			if( context == null )
			{
				return false;
			}

			return context.Target == LicenseTarget.Workstation;
		}

		private bool IsPatchProtectionDongle( CodeMeterDongleInfo dongleInfo )
		{
			if( dongleInfo == null )
			{
				return false;
			}
			// Patch protection dongles are recognised by product code together with one of two
			// firm codes and are hidden from the list.
			using( CodeMeterDongle dongle = CodeMeterDongle.CreateBySerialNumber( dongleInfo.SerialNumber, true ) )
			{
				CodeMeterLicenseInfo[] licenseInfos = dongle.GetLicenses( null, false );
				if( licenseInfos != null )
				{
					foreach( var licenseInfo in licenseInfos )
					{
						if( licenseInfo.ProductCode == LicenseHelper.PATCHPROTECTION_PRODUCTCODE )
						{
							if( licenseInfo.FirmCode == 5000304u || licenseInfo.FirmCode == 6000437u )
							{
								return true;
							}
						}
					}
					return false;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Collect all available license containers
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public IEnumerable<ILicenseContainer> GetAllContainer( ILicenseContext context )
		{
			// HardDongle selects only hard dongles; every other container kind selects only
			// non-hard dongles.
			System.Func<CodeMeterDongleInfo, bool> predicateHardDongle = null;
			if( context.Container == LicenseContainer.HardDongle )
			{
				predicateHardDongle = ( container => container.IsHardDongle );
			}
			else
			{
				predicateHardDongle = ( container => !container.IsHardDongle );
			}

			// Subsystem stays open until enumeration finishes or is disposed, because this method
			// is an iterator.
			using( CodeMeterSubSystem cmsubSystem = new CodeMeterSubSystem( true ) )
			{
				var dongles = cmsubSystem.GetConnectedDongles();
				foreach( var container in dongles.Where( predicateHardDongle ) )
				{
					if( !IsPatchProtectionDongle( container ) )
					{
						yield return new WorkstationLicenseContainer( container );
					}
				}
				// Servers are added only for the Server container kind and only when the display
				// option is on.
				if( context.Container == LicenseContainer.Server )
				{
					if( !OptionsHelper.DisplayServers )
					{
						yield break;
					}
					string[] serverIPs = CodeMeterSubSystem.GetIpAddressesOfRemoteServers();
					foreach( string server in serverIPs )
					{
						// Each reported server address must parse as an IP address; a malformed
						// one throws during enumeration.
						IPAddress address = IPAddress.Parse( server );
						yield return new ServerLicenseContainer( address );
					}
				}
			}
		}

		/// <summary>
		/// Collect all available licenses in all available containers
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public IEnumerable<ILicenseInfo> GetAllLicenses( ILicenseContext context, ILicenseContainer container )
		{
			// gather all required licenses (e.g., packages from plugins installations or installed libraries)
			// we will then later on only display licenses that are actually necessary
			List<RequiredLicenseInfo> requiredLicenses = new List<RequiredLicenseInfo>();

			// scan all plugins for their required license
			CollectRequiredPlugInLicenses( requiredLicenses );

			// scan all managed libraries for their required license
			CollectRequiredLibraryLicenses( requiredLicenses );

			// Required licences are gathered outside the try, so failures there propagate to the
			// caller.
			try
			{
				uint[] firmCodes = GetFirmCodesToDisplay( container, requiredLicenses );

				List<ILicenseInfo> availableLicenses = new List<ILicenseInfo>();

				if( container is WorkstationLicenseContainer )
				{
					// Read the available licenses on the local containers
					using( var dongle = CodeMeterDongle.CreateBySerialNumber( container.SerialNumber, true ) )
					{
						CodeMeterLicenseInfo[] cmLicenses = dongle.GetLicenses( firmCodes, false );
						if( cmLicenses != null )
						{
							foreach( CodeMeterLicenseInfo cmLicense in cmLicenses )
							{
								availableLicenses.Add( new LicenseInfoWrapper( cmLicense ) );
							}
						}
					}
				}

				if( container is ServerLicenseContainer )
				{
					using( var cmSubSystem = new CodeMeterSubSystem( System.Net.IPAddress.Parse( container.SerialNumber ), true ) )
					{
						// Read the available licenses on network containers
						CodeMeterLicenseInfo[] cmLicenses = cmSubSystem.GetLicenses( firmCodes );
						if( cmLicenses != null && cmLicenses.Any() )
						{
							// With required licences, a server licence is kept only if some
							// required entry matches firm and product code and allows network use;
							// break stops duplicates.
							if( requiredLicenses.Any() )
							{
								// if we expect required network licenses, filter the remaining licenses by firm code as well and check if
								// they support network usage
								foreach( CodeMeterLicenseInfo cmLicense in cmLicenses )
								{
									foreach( var requiredLicense in requiredLicenses )
									{
										if( cmLicense.FirmCode == requiredLicense.FirmCode && cmLicense.ProductCode == requiredLicense.ProductCode && requiredLicense.AllowNetwork )
										{
											// Server license match
											availableLicenses.Add( new LicenseInfoWrapper( cmLicense ) );
											break;
										}
									}
								}
							}
							else
							{
								// On no required network licenses, show all available licenses on server
								foreach( CodeMeterLicenseInfo cmLicense in cmLicenses )
								{
									availableLicenses.Add( new LicenseInfoWrapper( cmLicense ) );
								}
							}
						}
					}
				}

				// Add information about the required licenses that are not available yet
				// to the list of shown licenses
				if( requiredLicenses.Any() )
				{
					// Each required licence without a licensed match on product code and one of
					// its firm codes is added as a missing entry.
					foreach( var requiredLicense in requiredLicenses )
					{
						var licenseInfo = availableLicenses.FirstOrDefault( x => x.ProductCode == requiredLicense.ProductCode && x.State == PELTELOR.ElreVia.LicenseManagement.LicenseState.Licensed );
						if( licenseInfo != null && requiredLicense != null && ( (PELTELOR.ElreVia.CodeMeter.ILicenseInfo2)requiredLicense ).FirmCodes.Contains( licenseInfo.FirmCode ) )
						{
							// licensed by the default firmcode or an alternative one
							continue;
						}

						// no license was found, add the missing license to the available licenses
						availableLicenses.Add( new LicenseInfoWrapper( requiredLicense ) );
					}
				}

				return availableLicenses;
			}
			catch( System.Exception ex )
			{
				CodeMeterException codeMeterEx = ex as CodeMeterException;
				// CodeMeter error 201 is rethrown; any other failure is reported and the method
				// returns null.
				if( codeMeterEx != null && codeMeterEx.ErrorCode == 201 )
				{
					throw ex;
				}
				APEnvironment.MessageService.Error( ex.Message, "ExceptionOnGetAllLicenses" );
			}
			return null;
		}

		/// <summary>
		/// Determine the firm codes to display to the user
		/// For required licenses (like shipped/installed plugins, libraries) we do not only
		/// display the "main" firm code but also the alternative ones, if any
		/// </summary>
		/// <param name="container"></param>
		/// <param name="requiredLicenses"></param>
		/// <returns></returns>
		private uint[] GetFirmCodesToDisplay( ILicenseContainer container, IList<RequiredLicenseInfo> requiredLicenses )
		{
			// Set removes duplicates across main, alternative and dongle firm codes.
			var codes = new HashSet<uint>();

			// add firm codes for required license infos
			if( requiredLicenses != null )
			{
				foreach( RequiredLicenseInfo _requiredLicenseInfo in requiredLicenses )
				{
					// add the main firm code for the required license
					codes.Add( _requiredLicenseInfo.FirmCode );

					// if the license info also contains alternative firm codes, add them
					if( _requiredLicenseInfo is PELTELOR.ElreVia.CodeMeter.ILicenseInfo2 )
					{
						codes.AddRange( ( (PELTELOR.ElreVia.CodeMeter.ILicenseInfo2)_requiredLicenseInfo ).FirmCodes );
					}
				}
			}

			// All AP licence firm codes present on the container are also shown, even if nothing
			// requires them.
			if( container is WorkstationLicenseContainer )
			{
				// add all known AP license firm codes
				using( var dongle = CodeMeterDongle.CreateBySerialNumber( container.SerialNumber, true ) )
				{
					CodeMeterLicenseInfo[] cmLicenses = dongle.GetLicenses( null, false );
					if( cmLicenses != null )
					{
						foreach( CodeMeterLicenseInfo cmLicense in cmLicenses )
						{
							if( cmLicense.IsAPLicense )
							{
								codes.Add( cmLicense.FirmCode );
							}
						}
					}
				}
			}

			if( container is ServerLicenseContainer )
			{
				// add all known AP license firm codes on the server
				using( var cmSubSystem = new CodeMeterSubSystem( System.Net.IPAddress.Parse( container.SerialNumber ), true ) )
				{
					CodeMeterLicenseInfo[] cmLicenses = cmSubSystem.GetLicenses( null );
					if( cmLicenses != null )
					{
						foreach( CodeMeterLicenseInfo cmLicense in cmLicenses )
						{
							if( cmLicense.IsAPLicense )
							{
								codes.Add( cmLicense.FirmCode );
							}
						}
					}
				}
			}

			// Order of the resulting array follows the set and is not guaranteed.
			var uintCodes = new uint[codes.Count];
			codes.CopyTo( uintCodes );

			return uintCodes;
		}

		/// <summary>
		/// Scan all plugins for their required license
		/// </summary>
		private static void CollectRequiredPlugInLicenses( List<RequiredLicenseInfo> list )
		{
			// Every installed version of every plugin is checked, so one plugin can add several
			// entries.
			ComponentManager current = ComponentManager.Singleton;

			// go through all plugins
			foreach( System.Guid guid in current.PlugInCache.GetPlugInsFast() )
			{
				// go through all versions of the plugins
				foreach( System.Version version in current.PlugInCache.GetPlugInVersionsFast( guid ) )
				{
					PlugInName pluginName = new PlugInName( guid, version );
					PlugInInformation info = ComponentManager.Singleton.PlugInCache.GetPlugInInformation( pluginName );

					// Protection data is CodeMeter name, firm code, product code, activation URL
					// and mail, followed by optional flags from index 5.
					if( info == null || info.LicenseProtectionData == null || info.LicenseProtectionData.Length == 0 )
					{
						continue;
					}

					if( info.LicenseProtectionData[0] == "CodeMeter" )
					{
						try
						{
							// Too few fields or unparsable numbers throw and skip only this
							// plugin.
							uint firmCode = uint.Parse( info.LicenseProtectionData[1] );
							uint productCode = uint.Parse( info.LicenseProtectionData[2] );
							string activationUrl = info.LicenseProtectionData[3];
							string activationMail = info.LicenseProtectionData[4];

							var alternativeFirmCodes = new List<uint>();
							// Main firm code leads the list so a licence under it also satisfies
							// the requirement.
							alternativeFirmCodes.Add( firmCode );

							// plugin contains an alternative CodeMeter license info
							if( info.AlternativeLicenseProtectionData != null && info.AlternativeLicenseProtectionData.Length != 0 && info.AlternativeLicenseProtectionData[0] == "CodeMeter" )
							{
								string firmCodeString = info.AlternativeLicenseProtectionData[1];
								string[] firmCodes = firmCodeString.Split( ',' );

								// it's possible we got multiple alternative firm codes here, take each to form a list of alternative firm codes,
								// both to check against the available licenses for license presence and to show these codes in the license manager
								foreach( var code in firmCodes )
								{
									uint alternativeFirmCode;
									// Unparsable alternative firm codes in the comma list are
									// ignored one by one.
									if( uint.TryParse( code, out alternativeFirmCode ) )
									{
										alternativeFirmCodes.Add( alternativeFirmCode );
									}
								}
								// Alternative data replaces product code and activation details,
								// but the main firm code stays the entry's firm code.
								productCode = uint.Parse( info.AlternativeLicenseProtectionData[2] );
								activationUrl = info.AlternativeLicenseProtectionData[3];
								activationMail = info.AlternativeLicenseProtectionData[4];
							}

							// Determine if the plugin may be used with a network license
							bool allowNetworkUsage = false;
							// Network use is read only from the main protection data, never the
							// alternative one.
							for( int i = 5; i < info.LicenseProtectionData.Length; i++ ) // check all licenses parameter, except the mandatory
							{
								if( info.LicenseProtectionData[i].Equals( "AllowNetwork" ) )
								{
									allowNetworkUsage = true;
								}
							}

							// prevent duplicate firm codes
							var uniqueFirmCodes = new HashSet<uint>( alternativeFirmCodes );

							list.Add(
								new RequiredLicenseInfo(
									firmCode,
									uniqueFirmCodes.ToList(),
									productCode,
									info.Title, // we do not want to show a version as it's not relevant for the user to know which version of a package requires the license
									info.Description,
									info.Company,
									activationUrl,
									activationMail,
									allowNetworkUsage )
									);
						}
						catch
						{
							// continue on any error
							continue;
						}
					}
				}
			}
		}

		/// <summary>
		/// Scan all managed libraries for their required license
		/// </summary>
		private static void CollectRequiredLibraryLicenses( List<RequiredLicenseInfo> list )
		{
			// No library manager means no library requirements.
			IManagedLibraryManager managedLibraryManager = APEnvironment.TryCreateManagedLibraryMgr();
			if( managedLibraryManager == null )
			{
				return;
			}

			// go through all libraries
			foreach( var library in managedLibraryManager.GetAllLibraries( false ) )
			{
				// check if library has an ICodeMeterLibraryLicenseInfo as its license info
				ICodeMeterLibraryLicenseInfo cmLicenseInfo = library is IManagedLibrary5 ? ( (IManagedLibrary5)library ).RequiredLicenseInfo as ICodeMeterLibraryLicenseInfo : null;

				if( cmLicenseInfo != null )
				{
					// use title + version
					string title = $"{library.Title}, {library.Version}";

					// get the description and copyright info from project info
					string description = GetProjectInfoValue( library, "Description" );
					string copyright = library.Company;

					var codes = new List<uint>();
					codes.Add( cmLicenseInfo.FirmCode );

					var cmLicenseInfo2 = cmLicenseInfo as ICodeMeterLibraryLicenseInfo2;
					if( cmLicenseInfo2?.AlternativeFirmCodes != null )
					{
						codes.AddRange( cmLicenseInfo2.AlternativeFirmCodes );
					}

					var uniqueCodes = new HashSet<uint>( codes );

					list.Add( new RequiredLicenseInfo(
						cmLicenseInfo.FirmCode,
						uniqueCodes.ToList(),
						cmLicenseInfo.ProductCode,
						title,
						description,
						copyright,
						cmLicenseInfo.ActivationUrl,
						cmLicenseInfo.ActivationMail,
						false )
					);
				}
			}
		}

		/// <summary>
		/// get a value from a library's project info
		/// </summary>
		private static string GetProjectInfoValue( IManagedLibrary library, string key )
		{
			// Missing project info or key gives an empty description.
			if( library.ProjectInfo != null && library.ProjectInfo.ContainsValue( key ) )
			{
				return library.ProjectInfo.GetValue( key ).ToString();
			}

			return string.Empty;
		}
	}
}
