namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// The tool that generates library documentation.
	/// </summary>
	public interface ILibDocProvider
	{
		/// <summary>
		/// Full path of the generator executable.
		/// </summary>
		string ExecutablePath { get; }
	}
}
