/*
 * The three outcomes a save to a stream can report.
 */
namespace PELTELOR.ElreVia.ObjectManager.V3ProjectFormat
{
	internal enum SaveToStreamResult
	{
		SavedSuccessfully,
		RetryWithUpgradedStorageProfile,
		UndoOperation,
	}
}
