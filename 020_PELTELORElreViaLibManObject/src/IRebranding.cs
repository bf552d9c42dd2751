namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// A company name of libraries that was changed.
	/// </summary>
	public interface IRebranding
	{
		string OldCompanyName { get; }

		string NewCompanyName { get; }
	}
}
