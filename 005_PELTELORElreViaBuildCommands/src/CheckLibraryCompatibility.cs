/*
 * Checks a library project for compatibility with one installed version of the same library, found
 * by matching the title and company from the project info object. GetLastLibrary chooses that
 * version: the nearest newer one, or else the nearest older one. Both Enabled and ExecuteBatch
 * rely on that choice. ExecuteBatch temporarily loads the chosen library, fetches both precompile
 * contexts, passes the older one first to the language model's compatibility check, and writes
 * only warnings and errors to a lazily created message category. The message category used by
 * GenerateExtLibM4 is also defined here.
 */
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.ProjectInfoObject;
using PELTELOR.ElreVia.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;

namespace PELTELOR.ElreVia.BuildCommands
{
	/// <summary>
	/// @FENVAVEL_ONLINEHELP{_fenvavel_cmd_check_library_compatibility}                               \n
	/// View --> Messages --> "Build" tab --> toolbar button "Check library compatibility"  \n
	/// </summary>
	[TypeGuid("{5B1DB5F4-DC0D-4484-AEEA-8C41E9B26A6C}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_check_library_compatibility.htm")]
	[AssociatedOnlineHelpTopic("core.BuildCommands.Build.chm::/Check_Library_Compatibility.htm")]
	public class CheckLibraryCompatibility : IStandardCommand
	{
		#region "Constructors"

		public CheckLibraryCompatibility()
		{
		}

		#endregion

		#region "Lifetime"

		public void AddedToUI()
		{
		}

		public void RemovedFromUI()
		{
		}

		#endregion

		#region "Build Command Implementation"

		/// <summary>
		/// No batch arguments are needed, and ExecuteBatch rejects any, so an empty array is
		/// returned.
		/// </summary>
		public string[] CreateBatchArguments()
		{
			return new string[0];
		}

		/// <summary>
		/// Requires a non-null, empty argument array; anything else throws before any work is done.
		/// </summary>
		public void ExecuteBatch(string[] arguments)
		{
			#region "Basic Checks"

			if (arguments == null)
				throw new ArgumentNullException("arguments");

			if (arguments.Length != 0)
				throw new BatchTooManyArgumentsException(BATCH_COMMAND, arguments.Length, 0);

			#endregion

			// When no installed version qualifies, the category is cleared and holds a single
			// message, so results from an earlier run do not remain.
			var managedLibraryCurrent = GetLastLibrary();
			if (managedLibraryCurrent == null)
			{
				APEnvironment.MessageStorage.ClearMessages(MessageCategory);
				APEnvironment.MessageStorage.AddMessage(MessageCategory, new CheckLibraryCompatibilityMessage(I18N("NothingToCompare")));
				return;
			}

			String stTitle, stCompany;
			Version vProject;
			GetProjectInfo(out stTitle, out stCompany, out vProject);
			// This holds whenever a library was found, because GetLastLibrary returns only
			// versions strictly above or below the project version and rejects an empty title,
			// company or version.
			Debug.Assert((null != vProject) && (vProject != managedLibraryCurrent.Version) && !String.IsNullOrEmpty(stTitle) && !String.IsNullOrEmpty(stCompany));

			// True means the project is the newer side. Example: project 1.2 against library 1.3
			// sets it false, so the library becomes context1 and the project context2; project 1.4
			// against library 1.3 keeps it true, and the library becomes context2. Either way
			// context2, which is passed first to the check, is the older side.
			bool bCheckProjectAgainstLibrary = true;

			// If we're always checking the oldest version, which the release version of the library, we get better results - the newer projects will have discovered when use them on the old lib.
			// Therefore we always check oldest version.
			if (vProject < managedLibraryCurrent.Version)
				bCheckProjectAgainstLibrary = false;

			APEnvironment.Engine.EditorManager.SaveAllEditors(true);
			
			// The finally block unloads every temporary library that TempLoadLibraryContext
			// recorded, even when loading, the lookup or the check throws.
			try
			{
				IPreCompileContext context1;
				IPreCompileContext context2;
				String stLib1;
				String stLib2;

				if ( bCheckProjectAgainstLibrary )
				{
					context1 = APEnvironment.LanguageModelMgr.GetPrecompileContext(Guid.Empty);
					stLib1 = I18N("CurrentProjectVersion", vProject);
					context2 = TempLoadLibraryContext(managedLibraryCurrent);
					stLib2 = I18N("LibraryVersion", stTitle, managedLibraryCurrent.Version);
				} else {
					context1 = TempLoadLibraryContext(managedLibraryCurrent);
					stLib1 = I18N("LibraryVersion", stTitle, managedLibraryCurrent.Version);
					context2 = APEnvironment.LanguageModelMgr.GetPrecompileContext(Guid.Empty);
					stLib2 = I18N("CurrentProjectVersion", vProject);
				}

				// If either context is null, nothing is written and the messages already in the
				// category stay as they were.
				if (context2 != null && context1 != null)
				{
					APEnvironment.MessageStorage.ClearMessages(MessageCategory);

					String stMessage = I18N("CompatibilityCheckStart", stLib1, stLib2);
					APEnvironment.MessageStorage.AddMessage(MessageCategory, new CheckLibraryCompatibilityMessage(stMessage));
					IMessage[] messages = APEnvironment.LanguageModelMgr.CheckLibraryCompatibility(context2, context1, false);
					// Only warnings and errors are forwarded and counted. For example, three info
					// messages, two warnings and one error add three messages and report a count
					// of 3; a null result reports 0.
					int nCount = 0;
					if (messages != null)
					{
						foreach (IMessage msg in messages)
						{
							if (msg.Severity == Severity.Warning || msg.Severity == Severity.Error)
							{
								++nCount;
								APEnvironment.MessageStorage.AddMessage(MessageCategory, msg);
							}
						}
					}

					stMessage = I18N("CompatibilityCheckComplete", nCount);
					APEnvironment.MessageStorage.AddMessage(MessageCategory, new CheckLibraryCompatibilityMessage(stMessage));
				}
			}
			finally
			{
				UnloadTempLibraryContexts();
			}
		}

		public Icon SmallIcon
		{
			get { return null; }
		}

		public Guid Category
		{
			get { return BuildCommandCategory.Guid; }
		}

		public string[] BatchCommand
		{
			get { return BATCH_COMMAND; }
		}

		#endregion

		#region "Temporary Library"

		/// <summary>
		/// Loads the library as a separate temporary project and returns its precompile context, or
		/// null when no library context's LibraryPath matches the returned id. The id is recorded
		/// first, so UnloadTempLibraryContexts can remove it even if the later steps throw.
		/// </summary>
		private IPreCompileContext TempLoadLibraryContext(IManagedLibrary lib)
		{
			// ALWAYS create a new independent project for the library. We delete it later.
			IFileReference dummy;
			String strLibId = APEnvironment.LibraryLoader.LoadTemporaryLibrary(lib, APEnvironment.ManagedLibraryMgr.GetFilePath(lib), out dummy);

			_loadedContextIds.Add(strLibId);

			IProject projLib = FindProjectById(strLibId);
			if (null != projLib)
			{
				// make sure that it really will be loaded
				APEnvironment.ObjectMgr.FinishLoadProject(projLib.Handle);
			}

			// Queued library precompile contexts are processed only when some are pending, and
			// this happens before the lookup by id below.
			if (APEnvironment.LanguageModelMgr.PendingLibrariesInLoadQueue > 0)
				APEnvironment.LanguageModelMgr.ProcessQueuedLibraryPreCompileContexts(true);

			return GetPreCompileContext(strLibId);
		}

		/// <summary>
		/// Each unload failure is swallowed so the remaining ids are still tried. Clearing the set
		/// afterwards lets the same command instance start its next run from an empty set.
		/// </summary>
		private void UnloadTempLibraryContexts()
		{
			foreach (String strLibId in _loadedContextIds)
			{
				try
				{
					APEnvironment.LibraryLoader.UnloadTemporaryLibrary(strLibId);
				}
				catch { }	// unload as many as you can, no matter what happens
			}
			_loadedContextIds.Clear();
		}

		#endregion

		#region "Project Info Access"

		/// <summary>
		/// Returns the primary project's project info object, looked up by guidProjectInfoObject,
		/// or null when there is no primary project or it has no such object.
		/// </summary>
		private IProjectInfoObject GetProjectInfo()
		{
			IProject proj = APEnvironment.Engine.Projects.PrimaryProject;
			if ((null != proj) && APEnvironment.ObjectMgr.ExistsObject(proj.Handle, guidProjectInfoObject))
			{
				IMetaObject proInfoObject = APEnvironment.ObjectMgr.GetObjectToRead(proj.Handle, guidProjectInfoObject);
				Debug.Assert(null != proInfoObject);
				IProjectInfoObject pioProjectInfo = (IProjectInfoObject)proInfoObject.Object;
				Debug.Assert(null != pioProjectInfo);
				return pioProjectInfo;
			}
			return null;
		}

		/// <summary>
		/// Collects managed libraries whose title and company equal the given ones after trimming,
		/// ignoring case. A null or whitespace-only company is replaced by "(General)" first, so a
		/// company of "  " matches libraries whose company is "(General)".
		/// </summary>
		private IList<IManagedLibrary> GetAllLibraries(string stTitle, string stCompany)
		{
			Debug.Assert(stTitle != null);
			if (stCompany == null || stCompany.Trim().Length == 0)
				stCompany = "(General)";
			stCompany = stCompany.Trim();
			stTitle = stTitle.Trim();

			IManagedLibrary[] libs = APEnvironment.ManagedLibraryMgr.GetAllLibraries(true);
			LList<IManagedLibrary> libsMatching = new LList<IManagedLibrary>();

			foreach (IManagedLibrary lib in libs)
			{
				if (String.Equals(stTitle, lib.Title, StringComparison.OrdinalIgnoreCase) &&
					String.Equals(stCompany, lib.Company, StringComparison.OrdinalIgnoreCase))
				{
					libsMatching.Add(lib);
				}
			}
			return libsMatching;
		}

		/// <summary>
		/// Example: project version 1.2 with installed 1.0, 1.1, 1.3 and 1.5 returns 1.3, the
		/// nearest newer; with only 1.0 and 1.1 it returns 1.1, the nearest older. A version equal
		/// to the project's is never chosen. Null is returned when the title, company or version is
		/// missing, or when no version differs from the project's.
		/// </summary>
		private IManagedLibrary GetLastLibrary()
		{
			IManagedLibrary libMin = null;
			IManagedLibrary libMax = null;

			String strTitle, strCompany;
			Version verProject;
			GetProjectInfo(out strTitle, out strCompany, out verProject);
			if (String.IsNullOrEmpty(strTitle) || String.IsNullOrEmpty(strCompany) || null == verProject)
				return null;

			IList<IManagedLibrary> arrLibs = GetAllLibraries(strTitle, strCompany);
			foreach (IManagedLibrary lib in arrLibs)
			{
				if (lib.Version < verProject)
				{
					if (null == libMin || lib.Version > libMin.Version)
						libMin = lib;
				}
				if (lib.Version > verProject)
				{
					if (null == libMax || lib.Version < libMax.Version)
						libMax = lib;
				}
			}

			if (null != libMax)
				return libMax;
			return libMin;
		}

		/// <summary>
		/// The outputs default to empty strings and a null version, which callers treat as missing.
		/// The version is parsed through the environment's IVersion implementation only when the
		/// version property is present and non-empty.
		/// </summary>
		private void GetProjectInfo(out String stTitle, out String stCompany, out Version version)
		{
			stTitle = String.Empty;
			stCompany = String.Empty;
			version = null;

			IProjectInfoObject pioProjectInfo = GetProjectInfo();
			if (null == pioProjectInfo)
				return;

			stTitle = pioProjectInfo.ContainsValue(PROPERTY_TITLE) ? pioProjectInfo.GetValue(PROPERTY_TITLE).ToString() : String.Empty;
			stCompany = pioProjectInfo.ContainsValue(PROPERTY_COMPANY) ? pioProjectInfo.GetValue(PROPERTY_COMPANY).ToString() : String.Empty;
			String stVersion = pioProjectInfo.ContainsValue(PROPERTY_VERSION) ? pioProjectInfo.GetValue(PROPERTY_VERSION).ToString() : String.Empty;
			if (String.IsNullOrEmpty(stVersion))
				return;

			IVersion versionImpl = APEnvironment.CreateVersionImpl();
			Debug.Assert(null != versionImpl);
			versionImpl.FromString(stVersion);
			version = versionImpl.ToVersion();
		}

		#endregion

		const String PROPERTY_TITLE = "Title";
		const String PROPERTY_VERSION = "Version";
		const String PROPERTY_COMPANY = "Company";

		#region "Helpers"

		private static IProject FindProjectById(String id)
		{
			foreach (IProject p in APEnvironment.Engine.Projects.Projects)
			{
				if (String.Equals(p.Id, id, StringComparison.OrdinalIgnoreCase))
					return p;
			}
			return null;
		}

		/// <summary>
		/// Library contexts are matched by LibraryPath against the id returned from
		/// LoadTemporaryLibrary, ignoring case.
		/// </summary>
		private static IPreCompileContext GetPreCompileContext(String libraryId)
		{
			foreach (IPreCompileContext ctxt in APEnvironment.LanguageModelMgr.LibraryContexts)
			{
				if (String.Equals(ctxt.LibraryPath, libraryId, StringComparison.OrdinalIgnoreCase))
					return ctxt;
			}
			return null;
		}

		#endregion

		#region "UI Related"

		public string ToolTipText
		{
			get { return Name; }
		}

		public Icon LargeIcon
		{
			get { return SmallIcon; }
		}

		public string Description
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "CheckLibraryCompatibility_Description"); }
		}

		public bool IsVisible(bool bContextMenu)
		{
			// Shown only outside context menus, and only when the primary project file has the
			// .library extension in any letter case.
			return !bContextMenu && (null != APEnvironment.Engine.Projects.PrimaryProject) &&
				String.Equals(System.IO.Path.GetExtension(APEnvironment.Engine.Projects.PrimaryProject.Path), ".library", StringComparison.OrdinalIgnoreCase);
		}

		public string Name
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "CheckLibraryCompatibility_Name"); }
		}

		public bool Enabled
		{
			// Each read calls GetLastLibrary, which reads the project info and scans every managed
			// library.
			get
			{
				if ((null != APEnvironment.Engine.Projects.PrimaryProject) && (null != GetLastLibrary()))
					return true;
				return false;
			}
		}

		#endregion

		#region "Messages"

		/// <summary>
		/// Created on first use and shared by all instances, so every run clears and fills the same
		/// category.
		/// </summary>
		private static IMessageCategory MessageCategory
		{
			get
			{
				if (null == s_messageCategory)
					s_messageCategory = new LibraryCompatibilityMessageCategory();
				return s_messageCategory;
			}
		}
		static IMessageCategory s_messageCategory = null;

		/// <summary>
		/// Helper for localizing text output. Formats arguments based on string table.
		/// </summary>
		/// <param name="st">Resource handle</param>
		/// <param name="args">Format arguments</param>
		/// <returns>Localized, formatted result for display</returns>
		public static String I18N(String st, params object[] args)
		{
			// Any exception from the resource lookup or from String.Format yields "???" instead,
			// for example a FormatException when the text refers to more arguments than were
			// given.
			try
			{
				return String.Format(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), st), args);
			}
			catch (Exception)
			{
				return "???";
			}
		}

		#endregion

		/// <summary>
		/// An unsorted set of ids of the libraries temporarily loaded during this check.
		/// </summary>
		LHashSet<String> _loadedContextIds = new LHashSet<string>();

		/// <summary>
		/// Batch path of this command; ExecuteBatch accepts no further arguments after it.
		/// </summary>
		static readonly String[] BATCH_COMMAND = new String[] { "project", "checklibrarycompatibility" };
		/// <summary>
		/// Type id of the project info object that GetProjectInfo reads from the primary project.
		/// </summary>
		static readonly Guid guidProjectInfoObject = new Guid("{11C0FC3A-9BCF-4dd8-AC38-EFB93363E521}");
	}

	/// <summary>
	/// Message category which stores <see cref="GenerateExtLibM4"/> messages.
	/// </summary>
	[TypeGuid("{B89B1364-9731-4a22-98BB-52CBC02C3BB1}")]
	public class GenerateFilesMessageCategory : IMessageCategory
	{
		#region IMessageCategory Members

		/// <summary>
		/// Display text of the category that GenerateExtLibM4 clears and hands to its exporter; the
		/// category has no icon.
		/// </summary>
		public string Text
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "GernerateExtLibCategory_Text"); }
		}

		public Icon Icon
		{
			get { return null; }
		}
		#endregion
	}
}
