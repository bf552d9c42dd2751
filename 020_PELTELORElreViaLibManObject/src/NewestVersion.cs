namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// The version "*": the newest installed version of a library.
	/// </summary>
	public sealed class NewestVersion : AbstractVersion
	{
		internal const string TEXT = "*";

		public static NewestVersion Instance { get; } = new NewestVersion();

		public override bool IsNewest => true;

		public override string ToString()
		{
			return TEXT;
		}

		public override bool Equals(object obj)
		{
			return obj is NewestVersion;
		}

		public override int GetHashCode()
		{
			return 42;
		}
	}
}
