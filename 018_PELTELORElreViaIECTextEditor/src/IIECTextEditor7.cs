namespace PELTELOR.ElreVia.IECTextEditor
{
	/// <summary>
	/// The IEC text editor as other parts create it through the component model.
	/// </summary>
	public interface IIECTextEditor7
	{
	}
}
