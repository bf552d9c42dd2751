namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// Supplies mappings of placeholder library names to installed libraries.
	/// </summary>
	public interface ILibraryMappingProvider
	{
		string[] GetLibraryMappingSources();

		bool GetLibraryMappingTarget(string stMappingSource, out string stMappingTarget);
	}
}
