namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// Restricts a library to some targets; never set here.
	/// </summary>
	public interface IManagedLibraryTargetConstraint
	{
	}
}
