/*
 * Adds a per-project query of whether a signed compiled library uses the new format.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface ICompiledLibraryCreator2 : ICompiledLibraryCreator
	{
		bool IsSignedCompiledLibraryInNewFormat(int nProjectHandle);
	}
}
