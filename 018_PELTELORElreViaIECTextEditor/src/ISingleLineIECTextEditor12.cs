namespace PELTELOR.ElreVia.IECTextEditor
{
	/// <summary>
	/// The single-line IEC text editor as other parts create it through the component model.
	/// </summary>
	public interface ISingleLineIECTextEditor12
	{
	}
}
