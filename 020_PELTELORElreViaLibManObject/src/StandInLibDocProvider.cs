namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.IO;
	using PELTELOR.ElreVia.Core.Components;

	/// <summary>
	/// Stand-in for the documentation-scripting package that the IDE installs: its generator is the
	/// executable that the environment variable ELREVIA_LIBDOC_EXECUTABLE names (else LibDoc/libdoc
	/// below the installation folder, which is not there).
	/// </summary>
	[TypeGuid("{C6E1A7D4-3F58-4B92-8E0D-5A2B9C7F1D36}")]
	public class StandInLibDocProvider : ILibDocProvider
	{
		internal const string EXECUTABLE_VARIABLE = "ELREVIA_LIBDOC_EXECUTABLE";

		public string ExecutablePath => Environment.GetEnvironmentVariable(EXECUTABLE_VARIABLE)
			?? Path.Combine(ComponentManager.Singleton.RootFolder, "LibDoc", "libdoc");
	}
}
