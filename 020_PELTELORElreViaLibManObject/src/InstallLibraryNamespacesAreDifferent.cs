/*
 * Keeps the display name and both default namespaces so that Message can build its localised text
 * from them. The reason passed up is the same INSTALL_ALREADY_EXISTS code that the version-exists
 * exception uses.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// Another version of the library is installed with another default namespace.
	/// </summary>
	public class InstallLibraryNamespacesAreDifferent : LibManException
	{
		public InstallLibraryNamespacesAreDifferent(string stDisplayName, string stInstalledNamespace, string stNewNamespace)
			: base(ELibManExceptionReason.INSTALL_ALREADY_EXISTS)
		{
			DisplayName = stDisplayName;
			InstalledNamespace = stInstalledNamespace;
			NewNamespace = stNewNamespace;
		}

		public string DisplayName { get; }

		public string InstalledNamespace { get; }

		public string NewNamespace { get; }

		/// <summary>
		/// Built anew on each read, so the base message, never set here, is not used.
		/// </summary>
		public override string Message => string.Format(Strings.InstallLibraryNamespacesAreDifferent, DisplayName, InstalledNamespace, NewNamespace);
	}
}
