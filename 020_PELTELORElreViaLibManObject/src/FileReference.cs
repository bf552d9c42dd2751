/*
 * Wraps the path of a loaded library file as IFileReference; ToString gives the bare path.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	internal class FileReference : IFileReference
	{
		internal FileReference(string stFilePath)
		{
			FilePath = stFilePath;
		}

		public string FilePath { get; }

		public override string ToString()
		{
			return FilePath;
		}
	}
}
