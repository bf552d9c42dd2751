/*
 * Generates runtime system files from the primary library project, either through a dialog or in
 * batch mode. CreateBatchArguments encodes the dialog's choices as Name=Value strings.
 * ExecuteBatch parses these back, or falls back to the project path and default flags when no
 * arguments are given. It then forces a clean full build of the active application, gets the
 * compile context, packs the library version into 32 bits and configures an RTS component exporter
 * that uses a shared message category. BuildCommandCategory supplies the category guid that both
 * build commands report.
 */
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;

namespace PELTELOR.ElreVia.BuildCommands
{
	/// <summary>
	/// @FENVAVEL_ONLINEHELP{_fenvavel_cmd_generate_runtime_system_files}                              \n
	/// View --> Messages --> "Build" tab --> toolbar button "Generate runtime system files" \n
	/// </summary>
	[TypeGuid("{5EC8443B-9818-42dd-A488-C56CEAA16835}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_generate_runtime_system_files.htm")]
	[AssociatedOnlineHelpTopic("core.BuildCommands.Build.chm::/generate_runtime_system_files.htm")]
	public class GenerateExtLibM4 : IStandardCommand
	{
		/// <summary>
		/// ParseBatchArguments matches these names case-sensitively; each batch argument has the
		/// form Name=Value.
		/// </summary>
		private const string ArgumentPath = "Path";
		private const string ArgumentName = "Name";
		private const string ArgumentM4 = "M4";
		private const string ArgumentC = "C";
		private const string ArgumentCAA = "CAA";
		private const string ArgumentExportLibTypes = "ExportLibTypes";
		private const string ArgumentUseOriginalTypeNames = "UseOriginalTypeNames";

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
		/// Assumes a primary project exists, which Enabled requires. Returns null when the dialog
		/// is cancelled; the dialog's position and size are restored before it is shown and stored
		/// only after OK. No CAA argument is written, but ExecuteBatch still turns CAA mode on when
		/// the project name starts with CAA.
		/// </summary>
		public string[] CreateBatchArguments()
		{
			String projectPath = APEnvironment.Engine.Projects.PrimaryProject.Path;
			String projectDir = Path.GetDirectoryName(projectPath);
			String projectName = Path.GetFileNameWithoutExtension(projectPath);
			var genDlg = new GenerateRtsFilesDialog();
			genDlg.Initialize(projectDir, projectName, true, false);
			// restore pos&size state
			DialogHelper.RestoreStateWithPosition(genDlg, GenerateRtsFilesDialog.STATE_GUID);

			if (genDlg.ShowDialog(APEnvironment.FrameForm) != System.Windows.Forms.DialogResult.OK)
				return null;
			DialogHelper.StoreState(genDlg, GenerateRtsFilesDialog.STATE_GUID);

			LList<string> args = new LList<string>();
			args.Add("Path=" + genDlg.Directory);
			args.Add("Name=" + genDlg.ProjectName);
			// Interpolating a bool gives "True" or "False", exactly the spellings
			// ParseBoolParameter accepts.
			args.Add($"{ArgumentM4}={genDlg.GenerateM4}");
			args.Add($"{ArgumentC}={genDlg.GenerateC}");
			args.Add($"{ArgumentExportLibTypes}={genDlg.ExportLibTypes}");
			args.Add($"{ArgumentUseOriginalTypeNames}={genDlg.UseOriginalTypeNames}");
			return args.ToArray();
		}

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
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "GenerateExtLibM4_Description"); }
		}

		public bool IsVisible(bool bContextMenu)
		{
			return !bContextMenu && BuildCommandHelper.PrimaryProjectIsLibrary;
		}

		public string Name
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "GenerateExtLibM4_Name"); }
		}

		public bool Enabled
		{
			get { return null != APEnvironment.Engine.Projects.PrimaryProject; }
		}

		static readonly string[] BATCH_COMMAND = new string[] { "project", "generateextlibm4" };

		/// <summary>
		/// Accepts only "True" or "False" in exactly that case; "true" or "1" throws, and the
		/// message quotes the whole assignment.
		/// </summary>
		private bool ParseBoolParameter(String stSingleParameterAssignment, string stRValue)
		{
			switch (stRValue)
			{
				case "False":
					return false;
				case "True":
					return true;
				default:
					throw new ArgumentException("invalid argument: " + stSingleParameterAssignment);
			}
		}

		/// <summary>
		/// The flag defaults match those in ExecuteBatch, while Path and Name start as null. Each
		/// argument must split on '=' into exactly two parts: "Path=C:\out" works, but "Path" or a
		/// value holding another '=' throws. An unknown name throws NotSupportedException, and a
		/// repeated name keeps its last value.
		/// </summary>
		private void ParseBatchArguments(string[] arguments,
			out string stProjectDir, out string stProjectName, out bool bGenerateM4, out bool bGenerateC, out bool bUseCAAGuidelines, out bool bExportLibTypes, out bool bUseOriginalTypeNames)
		{
			stProjectDir = null;
			stProjectName = null;
			bGenerateM4 = true;
			bGenerateC = false;
			bUseCAAGuidelines = false;
			bExportLibTypes = false;
			bUseOriginalTypeNames = false;
			
			foreach (string st in arguments)
			{
				String[] nameAndValue = st.Split('=');

				if (nameAndValue.Length != 2)
				{
					throw new ArgumentException(string.Format("incomplete argument: {0}", st));
				}

				switch (nameAndValue[0])
				{
					case ArgumentPath:
						stProjectDir = nameAndValue[1];
						break;
					case ArgumentName:
						stProjectName = nameAndValue[1];
						break;
					case ArgumentM4:
						bGenerateM4 = ParseBoolParameter(st, nameAndValue[1]);
						break;
					case ArgumentC:
						bGenerateC = ParseBoolParameter(st, nameAndValue[1]);
						break;
					case ArgumentCAA:
						bUseCAAGuidelines = ParseBoolParameter(st, nameAndValue[1]);
						break;
					case ArgumentExportLibTypes:
						bExportLibTypes = ParseBoolParameter(st, nameAndValue[1]);
						break;
					case ArgumentUseOriginalTypeNames:
						bUseOriginalTypeNames = ParseBoolParameter(st, nameAndValue[1]);
						break;
					default:
						throw new NotSupportedException($"m4 export parameter not supported: {st}");
				}
				
			}
		}

		[SuppressMessage("Critical Code Smell", "S3776:Cognitive Complexity of methods should not be too high", Justification = "Will be fixed with FENVAVEL-77832")]
		public void ExecuteBatch(string[] arguments)
		{
			if (arguments == null)
				throw new ArgumentNullException("arguments");

			// Assumes a primary project exists. With no arguments, the project's directory and its
			// file name without extension become the output directory and name.
			string projectPath = APEnvironment.Engine.Projects.PrimaryProject.Path;
			String projectDir = Path.GetDirectoryName(projectPath);
			String projectName = Path.GetFileNameWithoutExtension(projectPath);

			bool bGenerateM4 = true;
			bool bGenerateC = false;
			bool bUseCAAGuidelines = false;
			bool bExportLibTypes = false;
			bool bUseOriginalTypeNames = false;

			// Once any argument is given, ParseBatchArguments overwrites every value, including
			// the project-derived directory and name. A Path or Name left out of the arguments
			// ends up null and is reported as an error.
			if (arguments.Length != 0)
			{
				ParseBatchArguments(arguments,
					out projectDir, out projectName, out bGenerateM4, out bGenerateC, out bUseCAAGuidelines, out bExportLibTypes, out bUseOriginalTypeNames);
			}
			if (projectDir == null || projectName == null)
			{
				APEnvironment.MessageService.Error(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "Err_M4MissingArgument"), "Err_M4MissingArgument");
				return;
			}

			// always enforce proper flag to write files for conformity to CAA
			if (projectName.StartsWith(ArgumentCAA))
			{
				bUseCAAGuidelines = true;
			}

			// The active application is marked for a full rebuild, cleaned and built. A failed
			// build reports an error and stops before the category is cleared or anything is
			// exported.
			BuildCommandHelper.ForceRebuildAll(BuildCommandHelper.ActiveApplicationGuid);
			BuildCommandHelper.Clean(BuildCommandHelper.ActiveApplicationGuid);

			if (!BuildCommandHelper.Build(BuildCommandHelper.ActiveApplicationGuid))
			{
				String errMsg = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "Err_M4CompileErrors");
				APEnvironment.MessageService.Error(errMsg, "Err_M4CompileErrors");
				return;
			}

			// If no compile context exists for Guid.Empty, one build for that guid is tried; if
			// there is still none, the method returns without any message.
			ICompileContext cctxt = APEnvironment.LanguageModelMgr.GetCompileContext(Guid.Empty);
			if (null == cctxt)
			{
				BuildCommandHelper.Build(Guid.Empty);
				cctxt = APEnvironment.LanguageModelMgr.GetCompileContext(Guid.Empty);
			}
			if (null == cctxt)
				return;

			APEnvironment.MessageStorage.ClearMessages(MessageCategory);

			UInt32 libVersion = 0;
			var strLibVersion = BuildCommandHelper.GetLibraryVersion(APEnvironment.Engine.Projects.PrimaryProject.Handle);
			if (null != strLibVersion)
			{
				try
				{
					var strVers = strLibVersion.Split('.');
					byte ver, rev, patch, beta;
					ver = rev = patch = beta = 0;
					for (int i = 0; i < strVers.Length; i++)
					{
						switch (i)
						{
							case 0:
								ver = Byte.Parse(strVers[0]);
								break;
							case 1:
								rev = Byte.Parse(strVers[1]);
								break;
							case 2:
								patch = Byte.Parse(strVers[2]);
								break;
							case 3:
								beta = Byte.Parse(strVers[3]);
								break;
						}

						libVersion = ((UInt32)ver << 24) | ((UInt32)rev << 16) | ((UInt32)patch << 8) | (UInt32)beta;
					}
				}
				catch
				{
					var strErrMsg = string.Format(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "Err_InvalidLibraryVersion"), strLibVersion);
					APEnvironment.MessageService.Error(strErrMsg, "Err_InvalidLibraryVersion");
				}
			}

			// The namespace is looked up only in CAA mode; otherwise the exporter gets an empty
			// string.
			string stNamespace = string.Empty;
			if (bUseCAAGuidelines)
			{
				stNamespace = BuildCommandHelper.GetLibraryNamespace(APEnvironment.Engine.Projects.PrimaryProject.Handle);
			}

			// The explicit cast throws InvalidCastException if the created exporter does not
			// implement IRTSComponentExporter6. The IRTSComponentExporter4 setting below is
			// optional and applied only when that interface is present.
			IRTSComponentExporter6 exporter = (IRTSComponentExporter6) APEnvironment.CreateRTSComponentExporter();

			// The exporter filters all signatures of the compile context, and the resulting array
			// is what Run receives at the end.
			IList<ISignature> filtered = exporter.FilterSignatures(cctxt.AllSignatures);

			exporter.ProjectDirectory = projectDir;
			exporter.ProjectName = projectName;
			exporter.Namespace = stNamespace;
			exporter.Placeholder = BuildCommandHelper.GetLibraryPlaceholder(APEnvironment.Engine.Projects.PrimaryProject.Handle);
			exporter.GenerateM4 = bGenerateM4;
			exporter.GenerateC = bGenerateC;
			exporter.UseCAAGuidelines = bUseCAAGuidelines;
			exporter.LibVersion = libVersion;
			exporter.MessageCategory = MessageCategory;
			exporter.ExportLibTypes = bExportLibTypes;

			var exporter4 = exporter as IRTSComponentExporter4;
			if (exporter4 != null)
			{
				exporter4.UseOriginalTypeNames = bUseOriginalTypeNames;
			}

			exporter.Run(cctxt, filtered.ToArray());
		}

		/// <summary>
		/// Created on first use and shared by all instances. It is cleared before each export and
		/// handed to the exporter.
		/// </summary>
		private static IMessageCategory MessageCategory
		{
			get
			{
				if (_messageCategory == null)
					_messageCategory = new GenerateFilesMessageCategory();
				return _messageCategory;
			}
		}
		static IMessageCategory _messageCategory = null;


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
	}

	/// <summary>
	/// Command category for library build commands.
	/// </summary>
	[TypeGuid("{414200CE-C35B-4217-93A1-2D86F73732B0}")]
	public class BuildCommandCategory : ICommandCategory
	{
		#region ICommandCategory Members

		/// <summary>
		/// Reads this class's TypeGuid attribute by reflection on every access; both build commands
		/// return this value as their Category.
		/// </summary>
		public static Guid Guid
		{
			get
			{
				return ((TypeGuidAttribute)typeof(BuildCommandCategory).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;
			}
		}

		public string Description => APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "BuildCategory_Description");
		public string Text => APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "BuildCategory_Text");

		#endregion

	}
}
