/*
 * Adds a signed-library verification state, a check for one state, and a compiled-library test.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface IManagedLibrary10 : IManagedLibrary9
	{
		ESignedLibraryVerificationStates VerificationState { get; }

		bool HasVerificationState(ESignedLibraryVerificationStates eStateToCheck);

		bool IsCompiledLibrary();
	}
}
