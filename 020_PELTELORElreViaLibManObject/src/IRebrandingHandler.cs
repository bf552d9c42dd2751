/*
 * Tells whether two company names are linked by a rebranding.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface IRebrandingHandler
	{
		bool IsRebrandedCompany(string stCompanyNameOld, string stCompanyNameNew);
	}
}
