namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// Asks whether an installed library is to be overwritten.
	/// </summary>
	public delegate bool QueryOverwriteDelegate();
}
