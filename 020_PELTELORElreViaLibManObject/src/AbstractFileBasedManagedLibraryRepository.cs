/*
 * Keeps managed libraries in a folder tree of company, title and version folders under an absolute
 * root. Loading and the consistency check both walk exactly three folder levels and expect exactly
 * one library file per version folder. Loading skips folders that fail, silently, while the check
 * turns the same failures into messages. Install replaces the version folder, writes the library
 * file, the project information archive and the dependency list, and removes the folder again if
 * any step fails. Uninstall takes the library off the list and deletes its folder only when that
 * folder lies under the root.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Threading;
	using PELTELOR.ElreVia.Core.Components;
	using PELTELOR.ElreVia.Core.Objects;
	using PELTELOR.ElreVia.ProjectInfoObject;

	/// <summary>
	/// A repository in a folder: each library in ROOT/Company/Title/Version/ with its file, its
	/// project information ("projectinfo") and its dependencies ("dependencies", a display name per line).
	/// The library profile is ROOT/LibraryProfile.xml, the categories ROOT/LibraryCategories.xml.
	/// </summary>
	public abstract class AbstractFileBasedManagedLibraryRepository : AbstractManagedLibraryRepository
	{
		/// <summary>
		/// Stored directly in the root folder, next to the company folders.
		/// </summary>
		internal const string PROFILE_FILENAME = "LibraryProfile.xml";
		internal const string CATEGORIES_FILENAME = "LibraryCategories.xml";

		/// <summary>
		/// The root is stored as an absolute path; the paths combined below and the prefix test in
		/// Uninstall use it in that form.
		/// </summary>
		protected AbstractFileBasedManagedLibraryRepository(string stName, string stRootFolder, bool bSystemRepository)
			: base(stName, Path.GetFullPath(stRootFolder), bSystemRepository)
		{
		}

		/// <summary>
		/// Deletes a folder with all its contents, if it exists; retries a few times while files are
		/// still held open.
		/// </summary>
		public static void DeleteDirectory(string stPath)
		{
			// Up to ten attempts: the first nine IO or access failures (i = 0 to 8) each wait 100
			// ms and retry, and the tenth failure propagates; at most 900 ms is spent waiting.
			for (int i = 0; Directory.Exists(stPath); i++)
			{
				try
				{
					Directory.Delete(stPath, true);
				}
				catch (IOException) when (i < 9)
				{
					Thread.Sleep(100);
				}
				catch (UnauthorizedAccessException) when (i < 9)
				{
					Thread.Sleep(100);
				}
			}
		}

		/// <summary>
		/// True for results of the consistency check that call for no message: the repository was
		/// fixed, or checking was stopped.
		/// </summary>
		public static bool IsConsistencyResultToIgnoreSilently(EConsistencyResult eResult)
		{
			// Any other result, consistent or inconsistent, is left for the caller to report.
			return eResult == EConsistencyResult.Fixed || eResult == EConsistencyResult.StopChecking;
		}

		/// <summary>
		/// The folders that may hold a library: ROOT/Company/Title/Version.
		/// </summary>
		internal IEnumerable<string> GetLibraryFolders()
		{
			// A missing root yields an empty sequence instead of an exception from GetDirectories.
			if (!Directory.Exists(RootFolder))
				yield break;
			// Only folders exactly three levels down are yielded; files at the upper levels and
			// anything deeper are never visited.
			foreach (string stCompany in Directory.GetDirectories(RootFolder))
				foreach (string stTitle in Directory.GetDirectories(stCompany))
					foreach (string stVersion in Directory.GetDirectories(stTitle))
						yield return stVersion;
		}

		private static string[] GetLibraryFiles(string stFolder)
		{
			// Only files that ManagedLibraryManager.StaticIsLibraryPath accepts count; other files
			// in the folder, such as the project information and dependency files, are ignored.
			return Directory.GetFiles(stFolder).Where(ManagedLibraryManager.StaticIsLibraryPath).ToArray();
		}

		protected override IEnumerable<ManagedLibrary> LoadLibraries()
		{
			var result = new List<ManagedLibrary>();
			foreach (string stFolder in GetLibraryFolders())
			{
				string[] files = GetLibraryFiles(stFolder);
				// With zero files or several, the folder is ambiguous and skipped here;
				// CheckConsistency reports it.
				if (files.Length != 1)
					continue;
				var library = new ManagedLibrary(files[0]);
				// Any exception from validation drops just this library, so one damaged folder
				// does not stop the others from loading.
				try
				{
					library.AssertValidInstallation();
					result.Add(library);
				}
				catch
				{
					// a corrupt library folder is found by the consistency check
				}
			}
			return result;
		}

		internal override ConsistencyCheckResult CheckConsistency()
		{
			// A missing root gives a single message, without walking any folders.
			if (!Directory.Exists(RootFolder))
				return new ConsistencyCheckResult(EConsistencyResult.Inconsistent,
					new[] { new MessageProvider(string.Format(Strings.RepositoryNotAvailable, Name, RootFolder)) });
			var result = new ConsistencyCheckResult(EConsistencyResult.Consistent);
			var messages = new List<MessageProvider>();
			foreach (string stFolder in GetLibraryFolders())
			{
				string[] files = GetLibraryFiles(stFolder);
				string stError = null;
				if (files.Length != 1)
				{
					// Zero and several library files get different texts, each tied to the folder
					// by the MessageProvider below.
					stError = files.Length == 0 ? "No library file in " + stFolder : "Several library files in " + stFolder;
				}
				else
				{
					try
					{
						new ManagedLibrary(files[0]).AssertValidInstallation();
					}
					catch (Exception ex)
					{
						// The message starts with the failing file, followed by the exception text
						// from validation.
						stError = files[0] + ": " + ex.Message;
					}
				}
				if (stError != null)
					messages.Add(new MessageProvider(stError, stFolder));
			}
			// Any message makes the result Inconsistent; otherwise the result is Consistent.
			return messages.Count == 0 ? result : new ConsistencyCheckResult(EConsistencyResult.Inconsistent, messages);
		}

		/// <summary>
		/// The folder of a library version in this repository.
		/// </summary>
		internal string GetLibraryFolder(string stTitle, Version version, string stCompany)
		{
			return Path.Combine(RootFolder, ToFolderName(string.IsNullOrWhiteSpace(stCompany) ? "_" : stCompany), ToFolderName(stTitle), version.ToString());
		}

		private static string ToFolderName(string st)
		{
			char[] invalid = Path.GetInvalidFileNameChars();
			// Trims first, then replaces each character that is invalid in a file name with '_'.
			return new string(st.Trim().Select(c => invalid.Contains(c) ? '_' : c).ToArray());
		}

		internal override ManagedLibrary Install(string stPath, IProjectInfoObject projectInfo, string[] dependencies)
		{
			// The version, title and company read from the project information decide the target
			// folder.
			var version = ((IVersion)projectInfo.GetValue("Version")).ToVersion();
			string stFolder = GetLibraryFolder((string)projectInfo.GetValue("Title"), version, (string)projectInfo.GetValue("Company"));
			// An existing folder for the same version is removed first, so installing again
			// replaces it completely.
			DeleteDirectory(stFolder);
			Directory.CreateDirectory(stFolder);
			string stTarget = Path.Combine(stFolder, Path.GetFileName(stPath));
			try
			{
				File.Copy(stPath, stTarget, true);
				IArchiveWriter writer = APEnvironment.CreateBinaryArchiveWriter();
				// The project information is saved as a binary archive, with UTF-8 as the text
				// encoding.
				using (FileStream stream = File.Create(Path.Combine(stFolder, ManagedLibrary.PROJECTINFO_FILENAME)))
				{
					writer.Initialize(stream, Encoding.UTF8);
					writer.Save((IArchivable)projectInfo);
				}
				// Null dependencies produce an empty file, so the file exists after every
				// successful install.
				File.WriteAllLines(Path.Combine(stFolder, ManagedLibrary.DEPENDENCIES_FILENAME), dependencies ?? new string[0]);
				var library = new ManagedLibrary(stTarget);
				// The folder is validated the same way LoadLibraries does before the library is
				// added, so an install that would not load is rolled back.
				library.AssertValidInstallation();
				Libraries.Add(library);
				return library;
			}
			catch
			{
				// The partly written folder is removed and the original exception is rethrown with
				// its stack trace.
				DeleteDirectory(stFolder);
				throw;
			}
		}

		internal override void Uninstall(ManagedLibrary library)
		{
			Libraries.Remove(library);
			string stFolder = Path.GetDirectoryName(library.Path);
			// The prefix test ignores case; a library outside the root is only taken off the list,
			// and no files are deleted.
			if (stFolder.StartsWith(RootFolder, StringComparison.OrdinalIgnoreCase))
				DeleteDirectory(stFolder);
		}

		public override Stream OpenLibraryProfileStream()
		{
			string stPath = Path.Combine(RootFolder, PROFILE_FILENAME);
			// Null when no profile has been saved yet; the caller owns and disposes the stream.
			return File.Exists(stPath) ? File.OpenRead(stPath) : null;
		}

		public override Stream CreateLibraryProfileStream()
		{
			// Creates the root if it is missing (no effect if it exists); File.Create then
			// overwrites any existing profile.
			Directory.CreateDirectory(RootFolder);
			return File.Create(Path.Combine(RootFolder, PROFILE_FILENAME));
		}
	}
}
