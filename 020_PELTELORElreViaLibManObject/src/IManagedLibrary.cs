namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using PELTELOR.ElreVia.ProjectInfoObject;

	/// <summary>
	/// A library installed in a library repository.
	/// </summary>
	public interface IManagedLibrary
	{
		/// <summary>
		/// "Title, Version (Company)".
		/// </summary>
		string DisplayName { get; }

		string Title { get; }

		Version Version { get; }

		string Company { get; }

		/// <summary>
		/// The default namespace, or null if the library has none.
		/// </summary>
		string DefaultNamespace { get; }

		/// <summary>
		/// Display names of the libraries this library depends on.
		/// </summary>
		string[] Dependencies { get; }

		/// <summary>
		/// Ids of the categories the library belongs to.
		/// </summary>
		Guid[] CategoryIds { get; }

		IManagedLibraryTargetConstraint TargetConstraint { get; }

		/// <summary>
		/// The project information stored with the installed library (the licence manager reads it on
		/// IManagedLibrary, so it is declared here).
		/// </summary>
		IProjectInfoObject ProjectInfo { get; }
	}
}
