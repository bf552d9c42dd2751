/*
 * Supplies the pairs of old and new company names known as rebrandings.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System.Collections.Generic;

	public interface IRebrandingProvider
	{
		IEnumerable<IRebranding> GetRebrandings();
	}
}
