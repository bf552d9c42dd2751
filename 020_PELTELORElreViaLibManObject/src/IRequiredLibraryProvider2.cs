/*
 * Adds collecting, per project handle, placeholders whose resolved library is older than required.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System.Collections.Generic;

	public interface IRequiredLibraryProvider2 : IRequiredLibraryProvider
	{
		IEnumerable<ITooOldPlaceholderResolution> CollectTooOldPlaceholderResolutions(int iProjectHandle);
	}
}
