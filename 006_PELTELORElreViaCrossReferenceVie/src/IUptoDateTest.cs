/*
 * Declares a single check that answers whether something is still up to date.
 */
namespace PELTELOR.ElreVia.CrossReferenceView
{
	internal interface IUptoDateTest
	{
		bool IsUpToDate();
	}
}
