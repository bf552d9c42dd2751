using System;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.ProjectInfoObject;

namespace PELTELOR.ElreVia.BuildCommands
{
	/// <summary>
	/// The project and build services of the build commands: whether the primary project is a
	/// library, its active application, building it and the library's version, namespace and
	/// placeholder from its project information.
	/// </summary>
	internal static class BuildCommandHelper
	{
		private static readonly Guid GUID_PROJECTINFOOBJECT = new Guid("{11C0FC3A-9BCF-4dd8-AC38-EFB93363E521}");

		internal static bool PrimaryProjectIsLibrary
		{
			get
			{
				IProject project = APEnvironment.Engine.Projects.PrimaryProject;
				return project != null && string.Equals(Path.GetExtension(project.Path), ".library", StringComparison.OrdinalIgnoreCase);
			}
		}

		internal static Guid ActiveApplicationGuid
		{
			get
			{
				IProject project = APEnvironment.Engine.Projects.PrimaryProject;
				return project == null ? Guid.Empty : project.ActiveApplication;
			}
		}

		/// <summary>
		/// The stand-in compiler keeps no compiled state between builds, so a full rebuild is what
		/// every build does.
		/// </summary>
		internal static void ForceRebuildAll(Guid applicationGuid)
		{
		}

		/// <summary>
		/// Nothing compiled is kept, so there is nothing to clean.
		/// </summary>
		internal static void Clean(Guid applicationGuid)
		{
		}

		/// <summary>
		/// Builds the primary project; true when there are no errors.
		/// </summary>
		internal static bool Build(Guid applicationGuid)
		{
			IProject project = APEnvironment.Engine.Projects.PrimaryProject;
			if (project == null)
				return false;
			return !StandInBuildCommand.Build(project.Handle, null).Any(m => m.Severity == Severity.Error || m.Severity == Severity.FatalError);
		}

		internal static string GetLibraryVersion(int nProjectHandle)
		{
			object value = GetProjectInfoValue(nProjectHandle, "Version");
			return value == null ? null : value.ToString();
		}

		internal static string GetLibraryNamespace(int nProjectHandle)
		{
			return (GetProjectInfoValue(nProjectHandle, "DefaultNamespace") ?? GetProjectInfoValue(nProjectHandle, "Title"))?.ToString() ?? string.Empty;
		}

		internal static string GetLibraryPlaceholder(int nProjectHandle)
		{
			return (GetProjectInfoValue(nProjectHandle, "Placeholder") ?? GetProjectInfoValue(nProjectHandle, "Title"))?.ToString() ?? string.Empty;
		}

		private static object GetProjectInfoValue(int nProjectHandle, string stName)
		{
			if (!APEnvironment.ObjectMgr.ExistsObject(nProjectHandle, GUID_PROJECTINFOOBJECT))
				return null;
			var info = APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle, GUID_PROJECTINFOOBJECT).Object as IProjectInfoObject;
			return info != null && info.ContainsValue(stName) ? info.GetValue(stName) : null;
		}
	}
}
