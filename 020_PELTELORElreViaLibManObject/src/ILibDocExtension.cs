namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// An extension listed in the manifest of a library documentation.
	/// </summary>
	public interface ILibDocExtension
	{
	}
}
