namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// The library is installed already in this version and is not to be overwritten.
	/// </summary>
	public class InstallLibraryVersionAlreadyExists : LibManException
	{
		public InstallLibraryVersionAlreadyExists(string stDisplayName)
			: base(ELibManExceptionReason.INSTALL_ALREADY_EXISTS)
		{
			DisplayName = stDisplayName;
		}

		public string DisplayName { get; }

		public override string Message => string.Format(Strings.InstallLibraryExists, DisplayName);
	}
}
