namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// Display names of libraries that must not be used; installed ones are moved into quarantine.
	/// </summary>
	public interface ILibraryProfileBlacklist
	{
		string[] GetEntries();

		bool Contains(string displayName);

		void Add(string displayName);

		void Remove(string displayName);
	}
}
