namespace PELTELOR.ElreVia.LibManObject
{
	using System.Collections.Generic;

	/// <summary>
	/// What the required library provider does with library manager objects.
	/// </summary>
	public interface ILibManObjectFacade
	{
		void EnsureLibrariesLoaded(IEnumerable<RequiredLibrary> requiredLibraries, ILibManObject libManObject);

		void AddLibrary(IRequiredLibrary requiredLibrary, ILibManObject libManObject);

		void RemoveLibrary(IRequiredLibrary requiredLibrary, ILibManObject libManObject);

		IEnumerable<ITooOldPlaceholderResolution> CollectTooOldPlaceholderResolutions(IEnumerable<RequiredLibrary> requiredLibraries, ILibManObject libManObject);
	}
}
