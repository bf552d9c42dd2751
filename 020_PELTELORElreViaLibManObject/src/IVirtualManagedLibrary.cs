namespace PELTELOR.ElreVia.LibManObject
{
	using PELTELOR.ElreVia.Core;

	/// <summary>
	/// A library that is not installed from a file but made from a project source.
	/// </summary>
	public interface IVirtualManagedLibrary : IManagedLibrary10
	{
		IProject GetProject();
	}
}
