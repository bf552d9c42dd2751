/*
 * Keeps a static, lazily filled set of workstation licenses across all container kinds and filters
 * them by expiry. The static constructor builds the context and picks the first provider that
 * accepts it. GetExpiringLicensesWithin starts LoadLicenses without awaiting it, so a call made
 * before the background task assigns _licenses returns null.
 */
using System.Linq;
using System.Threading.Tasks;
using PELTELOR.ElreVia.LicenseManagement;

namespace LicenseManager
{
	internal static class LicenseExpirationController
	{
		/// <summary>
		/// The field holds a deferred LINQ query, so the provider is queried again each time the
		/// result is enumerated.
		/// </summary>
		private static System.Collections.Generic.IEnumerable<ILicenseInfo> _licenses;
		internal static ILicenseContext Context
		{
			get;
			private set;
		}

		private static ILicenseProvider Provider
		{
			get;
			set;
		}

		static LicenseExpirationController()
		{
			LicenseExpirationController.Context = new LicenseManagementContext( LicenseTarget.Workstation, LicenseContainer.All, null );
			// Provider is null when no provider accepts the workstation context, and callers then
			// get an empty sequence.
			LicenseExpirationController.Provider = APEnvironment.CreateLicenseProviders().FirstOrDefault( ( ILicenseProvider provider ) => provider.AcceptsTarget( Context ) );
		}

		private static async Task LoadLicenses()
		{
			if( _licenses == null )
			{
				await Task.Run( () =>
				{
					try
					{
						LicenseExpirationController._licenses = from p in LicenseExpirationController.Provider.GetAllContainer( LicenseExpirationController.Context )
																from p1 in LicenseExpirationController.Provider.GetAllLicenses( LicenseExpirationController.Context, p )
																select p1;
					}
					catch
					{
					}
				} ).ConfigureAwait( false );
			}
		}

		internal static System.Collections.Generic.IEnumerable<ILicenseInfo> GetExpiringLicensesWithin( int days )
		{
			if( LicenseExpirationController.Provider == null )
			{
				return System.Linq.Enumerable.Empty<ILicenseInfo>();
			}

			LicenseExpirationController.LoadLicenses();
			// Licenses whose expiry is MinValue count as non-expiring. With days = -30, a license
			// expiring in 10 days passes, because its expiry minus 30 days lies 20 days in the
			// past; with days = 0, only already expired ones pass.
			return LicenseExpirationController._licenses?.Where( ( ILicenseInfo p ) => p.ExpirationTime != System.DateTime.MinValue && p.ExpirationTime.AddDays( (double)days ) < System.DateTime.Now );
		}
	}
}
