namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// A library manager whose items can be selected by id in its editor.
	/// </summary>
	public interface ILibManObject6 : ILibManObject5
	{
	}
}
