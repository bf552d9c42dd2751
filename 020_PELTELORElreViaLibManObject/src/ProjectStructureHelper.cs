namespace PELTELOR.ElreVia.LibManObject
{
	using PELTELOR.ElreVia.Core.Objects;
	using PELTELOR.ElreVia.DeviceObject;

	/// <summary>
	/// Questions on library files and the project structure.
	/// </summary>
	internal static class ProjectStructureHelper
	{
		/// <summary>
		/// True if the path has the extension of a compiled library.
		/// </summary>
		internal static bool IsCompiledLibrary(string stPath)
		{
			return ManagedLibraryManager.StaticIsCompiledLibraryPath(stPath);
		}

		/// <summary>
		/// True if the stub is a device object (the application is below a device).
		/// </summary>
		internal static bool IsDeviceInstalled(IMetaObjectStub mos)
		{
			return mos != null && typeof(IDeviceObject).IsAssignableFrom(mos.ObjectType);
		}
	}
}
