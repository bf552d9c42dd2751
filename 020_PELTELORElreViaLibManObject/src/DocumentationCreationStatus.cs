namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// State of the creation of a library documentation.
	/// </summary>
	public enum DocumentationCreationStatus
	{
		CreationStarted,
		CreationFinished,
		CreationFailed
	}
}
