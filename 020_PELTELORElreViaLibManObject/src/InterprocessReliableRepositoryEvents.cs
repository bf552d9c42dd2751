namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// Tells other processes of the IDE that a repository changed; here a change is only counted,
	/// as one process works on the repositories.
	/// </summary>
	internal class InterprocessReliableRepositoryEvents
	{
		internal int ChangeCount { get; private set; }

		internal void RaiseRepositoryChanged(IManagedLibraryRepository repository)
		{
			ChangeCount++;
		}
	}
}
