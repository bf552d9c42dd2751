/*
 * Strongly typed access to the strings and bitmaps of the library manager editor's embedded
 * resources. Each property fetches its value through one shared ResourceManager, which is created
 * on first use, using the Culture property for the lookup. Values are looked up on every access,
 * so a change to Culture affects later reads. GetString returns null for a key the resources lack,
 * and the bitmap properties cast whatever GetObject returns.
 */
namespace PELTELOR.ElreVia.LibManEditor
{
	/// <summary>
	/// The strings and images of the library manager editor (Strings.resx).
	/// </summary>
	internal class Strings
	{
		/// <summary>
		/// Stays null until ResourceManager is first read; it is created once and reused
		/// afterwards.
		/// </summary>
		private static System.Resources.ResourceManager s_resourceManager;

		/// <summary>
		/// The manager looks in this class's assembly for resources with the given base name, and
		/// in satellite assemblies for other cultures.
		/// </summary>
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				// Lazy creation means no resource lookup happens until the first string or image
				// is needed.
				if (s_resourceManager == null)
					s_resourceManager = new System.Resources.ResourceManager("PELTELOR.ElreVia.LibManEditor.Strings", typeof(Strings).Assembly);
				return s_resourceManager;
			}
		}

		/// <summary>
		/// Null by default; the ResourceManager then uses the current UI culture of the calling
		/// thread, falling back through parent cultures to the neutral resources.
		/// </summary>
		internal static System.Globalization.CultureInfo Culture { get; set; }

		/// <summary>
		/// Each key must match the resource name exactly; the lookup is case-sensitive, and an
		/// unknown key yields null, not an exception.
		/// </summary>
		internal static string AddLibraryCommandDescription => ResourceManager.GetString("AddLibraryCommandDescription", Culture);

		internal static string AddLibraryCommandName => ResourceManager.GetString("AddLibraryCommandName", Culture);

		internal static string AddLibraryDialogCaption => ResourceManager.GetString("AddLibraryDialogCaption", Culture);

		internal static string AddLocation => ResourceManager.GetString("AddLocation", Culture);

		internal static string AllCompanies => ResourceManager.GetString("AllCompanies", Culture);

		internal static string AllManagedLibrariesRepositoryText => ResourceManager.GetString("AllManagedLibrariesRepositoryText", Culture);

		internal static string AttributeHideWhenReferencedAsDependency => ResourceManager.GetString("AttributeHideWhenReferencedAsDependency", Culture);

		internal static string AttributeLinkAllContent => ResourceManager.GetString("AttributeLinkAllContent", Culture);

		internal static string AttributeOptional => ResourceManager.GetString("AttributeOptional", Culture);

		internal static string AttributePublishSymbolsInContainer => ResourceManager.GetString("AttributePublishSymbolsInContainer", Culture);

		internal static string AttributeQualifiedOnly => ResourceManager.GetString("AttributeQualifiedOnly", Culture);

		internal static string AttributeSystemLibrary => ResourceManager.GetString("AttributeSystemLibrary", Culture);

		/// <summary>
		/// Read each time a dialog is built, for example for the placeholder dialog's Cancel
		/// button, so the text follows the culture in effect then.
		/// </summary>
		internal static string Cancel => ResourceManager.GetString("Cancel", Culture);

		internal static string CancelDownload => ResourceManager.GetString("CancelDownload", Culture);

		internal static string CaptionTypes => ResourceManager.GetString("CaptionTypes", Culture);

		internal static string CategoryMiscellaneous => ResourceManager.GetString("CategoryMiscellaneous", Culture);

		internal static string CertificateIsExpired_Hint => ResourceManager.GetString("CertificateIsExpired_Hint", Culture);

		internal static string CheckUncheck => ResourceManager.GetString("CheckUncheck", Culture);

		internal static string Close => ResourceManager.GetString("Close", Culture);

		internal static string ColumnComment => ResourceManager.GetString("ColumnComment", Culture);

		internal static string ColumnCompany => ResourceManager.GetString("ColumnCompany", Culture);

		internal static string ColumnDefaultValue => ResourceManager.GetString("ColumnDefaultValue", Culture);

		/// <summary>
		/// Header of the third column of the placeholder table (index 2).
		/// </summary>
		internal static string ColumnDeviceResolution => ResourceManager.GetString("ColumnDeviceResolution", Culture);

		internal static string ColumnDownload => ResourceManager.GetString("ColumnDownload", Culture);

		/// <summary>
		/// Header of the last column of the placeholder table, whose cells combine the resolved
		/// library with its information text.
		/// </summary>
		internal static string ColumnEffectiveResolution => ResourceManager.GetString("ColumnEffectiveResolution", Culture);

		internal static string ColumnEffectiveVersion => ResourceManager.GetString("ColumnEffectiveVersion", Culture);

		internal static string ColumnExport => ResourceManager.GetString("ColumnExport", Culture);

		internal static string ColumnFile => ResourceManager.GetString("ColumnFile", Culture);

		internal static string ColumnInitialValue => ResourceManager.GetString("ColumnInitialValue", Culture);

		internal static string ColumnIssue => ResourceManager.GetString("ColumnIssue", Culture);

		internal static string ColumnLibrary => ResourceManager.GetString("ColumnLibrary", Culture);

		internal static string ColumnLine => ResourceManager.GetString("ColumnLine", Culture);
		internal static string ColumnName => ResourceManager.GetString("ColumnName", Culture);

		internal static string ColumnNamespace => ResourceManager.GetString("ColumnNamespace", Culture);

		internal static string ColumnNewResolution => ResourceManager.GetString("ColumnNewResolution", Culture);

		internal static string ColumnState => ResourceManager.GetString("ColumnState", Culture);

		internal static string ColumnText => ResourceManager.GetString("ColumnText", Culture);

		internal static string ColumnType => ResourceManager.GetString("ColumnType", Culture);

		internal static string ColumnUsedBy => ResourceManager.GetString("ColumnUsedBy", Culture);

		internal static string ColumnValue => ResourceManager.GetString("ColumnValue", Culture);

		internal static string ColumnVersion => ResourceManager.GetString("ColumnVersion", Culture);

		internal static string ColumnVersionInUse => ResourceManager.GetString("ColumnVersionInUse", Culture);

		internal static string ColumnVersionRequired => ResourceManager.GetString("ColumnVersionRequired", Culture);

		internal static string CompiledLibrarySaved => ResourceManager.GetString("CompiledLibrarySaved", Culture);

		internal static string DeleteCorruptedLibrariesPrompt => ResourceManager.GetString("DeleteCorruptedLibrariesPrompt", Culture);

		internal static string DeleteLibrariesPrompt => ResourceManager.GetString("DeleteLibrariesPrompt", Culture);

		internal static string DeleteLibraryPrompt => ResourceManager.GetString("DeleteLibraryPrompt", Culture);

		internal static string DependenciesDialogCaption => ResourceManager.GetString("DependenciesDialogCaption", Culture);

		internal static string DetailsCategories => ResourceManager.GetString("DetailsCategories", Culture);

		internal static string DetailsCompany => ResourceManager.GetString("DetailsCompany", Culture);

		internal static string DetailsDefaultNamespace => ResourceManager.GetString("DetailsDefaultNamespace", Culture);

		internal static string DetailsDependencies => ResourceManager.GetString("DetailsDependencies", Culture);

		internal static string DetailsDialogCaption => ResourceManager.GetString("DetailsDialogCaption", Culture);

		internal static string DetailsDisplayName => ResourceManager.GetString("DetailsDisplayName", Culture);

		internal static string DetailsFile => ResourceManager.GetString("DetailsFile", Culture);

		internal static string DetailsLicense => ResourceManager.GetString("DetailsLicense", Culture);

		internal static string DetailsProperty => ResourceManager.GetString("DetailsProperty", Culture);

		internal static string DetailsRepository => ResourceManager.GetString("DetailsRepository", Culture);

		internal static string DetailsTitle => ResourceManager.GetString("DetailsTitle", Culture);

		internal static string DetailsValue => ResourceManager.GetString("DetailsValue", Culture);

		internal static string DetailsVersion => ResourceManager.GetString("DetailsVersion", Culture);

		/// <summary>
		/// Header of the placeholder table's second column, which shows the default resolution.
		/// </summary>
		internal static string DiffDefaultResolution => ResourceManager.GetString("DiffDefaultResolution", Culture);

		/// <summary>
		/// Used in two places in the placeholder dialog: as the header of the editable column and
		/// as the label of the edit row below the table.
		/// </summary>
		internal static string DiffRedirection => ResourceManager.GetString("DiffRedirection", Culture);

		internal static string DownloadMissingLibrariesCaption => ResourceManager.GetString("DownloadMissingLibrariesCaption", Culture);

		internal static string EditLocationsDialogCaption => ResourceManager.GetString("EditLocationsDialogCaption", Culture);

		internal static string ExpertMode => ResourceManager.GetString("ExpertMode", Culture);

		internal static string ExpiredTSACertificate_Hint => ResourceManager.GetString("ExpiredTSACertificate_Hint", Culture);

		internal static string ExplicitlyRedirected => ResourceManager.GetString("ExplicitlyRedirected", Culture);

		internal static string Export => ResourceManager.GetString("Export", Culture);

		internal static string ExportParametersCaption => ResourceManager.GetString("ExportParametersCaption", Culture);

		internal static string FindLibraryDialogCaption => ResourceManager.GetString("FindLibraryDialogCaption", Culture);

		internal static string GroupByCategory => ResourceManager.GetString("GroupByCategory", Culture);

		internal static string GroupInOuts => ResourceManager.GetString("GroupInOuts", Culture);

		internal static string GroupInputs => ResourceManager.GetString("GroupInputs", Culture);

		internal static string GroupOutputs => ResourceManager.GetString("GroupOutputs", Culture);

		internal static string HintNoSignature => ResourceManager.GetString("HintNoSignature", Culture);

		internal static string HintWhichLibManApp => ResourceManager.GetString("HintWhichLibManApp", Culture);

		internal static string HintWhichLibManPool => ResourceManager.GetString("HintWhichLibManPool", Culture);

		internal static string IconExplanationNotAvailable => ResourceManager.GetString("IconExplanationNotAvailable", Culture);

		internal static string IconExplanationNotAvailableOptional => ResourceManager.GetString("IconExplanationNotAvailableOptional", Culture);

		internal static string IconExplanationSigned => ResourceManager.GetString("IconExplanationSigned", Culture);

		internal static string IconExplanationSignedAtLeastOneUnsignedDependency => ResourceManager.GetString("IconExplanationSignedAtLeastOneUnsignedDependency", Culture);

		internal static string IconExplanationSignedLegacy => ResourceManager.GetString("IconExplanationSignedLegacy", Culture);

		internal static string IconExplanationSourceLibrary => ResourceManager.GetString("IconExplanationSourceLibrary", Culture);

		internal static string IconExplanationTampered => ResourceManager.GetString("IconExplanationTampered", Culture);

		internal static string IconExplanationUnlicensed => ResourceManager.GetString("IconExplanationUnlicensed", Culture);

		internal static string IconExplanationUnsigned => ResourceManager.GetString("IconExplanationUnsigned", Culture);

		internal static string Import => ResourceManager.GetString("Import", Culture);

		internal static string ImportSummaryCaption => ResourceManager.GetString("ImportSummaryCaption", Culture);

		internal static string InvalidParameterValue => ResourceManager.GetString("InvalidParameterValue", Culture);

		internal static string InvalidPlaceholderResolution => ResourceManager.GetString("InvalidPlaceholderResolution", Culture);

		internal static string LibManEditorName => ResourceManager.GetString("LibManEditorName", Culture);

		/// <summary>
		/// Assigned to OpenFileDialog.Filter, so the text must be in description|pattern pairs; the
		/// Filter setter throws ArgumentException for a malformed value.
		/// </summary>
		internal static string LibraryFileFilter => ResourceManager.GetString("LibraryFileFilter", Culture);

		internal static string LibraryManagerItself => ResourceManager.GetString("LibraryManagerItself", Culture);

		internal static string LibraryRepositoryCommandDescription => ResourceManager.GetString("LibraryRepositoryCommandDescription", Culture);

		internal static string LibraryRepositoryCommandName => ResourceManager.GetString("LibraryRepositoryCommandName", Culture);

		internal static string LicenseMissing => ResourceManager.GetString("LicenseMissing", Culture);

		internal static string LicenseNone => ResourceManager.GetString("LicenseNone", Culture);

		internal static string LicenseValid => ResourceManager.GetString("LicenseValid", Culture);

		internal static string LocationFolder => ResourceManager.GetString("LocationFolder", Culture);

		internal static string LocationName => ResourceManager.GetString("LocationName", Culture);

		internal static string LocationNameAndFolderRequired => ResourceManager.GetString("LocationNameAndFolderRequired", Culture);

		internal static string MoveDown => ResourceManager.GetString("MoveDown", Culture);

		internal static string MoveUp => ResourceManager.GetString("MoveUp", Culture);

		internal static string MultipleValues => ResourceManager.GetString("MultipleValues", Culture);

		internal static string NoDependencies => ResourceManager.GetString("NoDependencies", Culture);

		internal static string NoDocumentation => ResourceManager.GetString("NoDocumentation", Culture);

		internal static string NoLibraryConverter => ResourceManager.GetString("NoLibraryConverter", Culture);

		internal static string NoLibraryManager => ResourceManager.GetString("NoLibraryManager", Culture);

		internal static string NoLibraryManagerAt => ResourceManager.GetString("NoLibraryManagerAt", Culture);

		internal static string NoLibraryParameters => ResourceManager.GetString("NoLibraryParameters", Culture);

		internal static string NotInstalledSuffix => ResourceManager.GetString("NotInstalledSuffix", Culture);

		/// <summary>
		/// Text of the placeholder dialog's OK button, which is also its AcceptButton.
		/// </summary>
		internal static string OK => ResourceManager.GetString("OK", Culture);

		internal static string ParameterFileFilter => ResourceManager.GetString("ParameterFileFilter", Culture);

		internal static string ParametersDialogCaption => ResourceManager.GetString("ParametersDialogCaption", Culture);

		internal static string ParamListInPool => ResourceManager.GetString("ParamListInPool", Culture);

		/// <summary>
		/// Caption of the placeholder dialog's window.
		/// </summary>
		internal static string PlaceholdersDialogCaption => ResourceManager.GetString("PlaceholdersDialogCaption", Culture);

		internal static string ProfileCompilerVersion => ResourceManager.GetString("ProfileCompilerVersion", Culture);

		/// <summary>
		/// Header of the placeholder table's first column, which holds the placeholder names.
		/// </summary>
		internal static string ProfilePlaceholder => ResourceManager.GetString("ProfilePlaceholder", Culture);

		internal static string ProfileResolution => ResourceManager.GetString("ProfileResolution", Culture);

		internal static string ProfilesDialogCaption => ResourceManager.GetString("ProfilesDialogCaption", Culture);

		internal static string PropertiesDialogCaption => ResourceManager.GetString("PropertiesDialogCaption", Culture);

		internal static string ReadingLibraryParameters => ResourceManager.GetString("ReadingLibraryParameters", Culture);

		internal static string RemoveLibrariesPrompt => ResourceManager.GetString("RemoveLibrariesPrompt", Culture);

		internal static string RemoveLibraryPrompt => ResourceManager.GetString("RemoveLibraryPrompt", Culture);

		internal static string RemoveLocation => ResourceManager.GetString("RemoveLocation", Culture);

		internal static string Reset => ResourceManager.GetString("Reset", Culture);

		internal static string ResolutionInDevice => ResourceManager.GetString("ResolutionInDevice", Culture);

		internal static string ResolutionInDeviceNot => ResourceManager.GetString("ResolutionInDeviceNot", Culture);

		internal static string RevocationStatusUnknownOffline_Hint => ResourceManager.GetString("RevocationStatusUnknownOffline_Hint", Culture);

		internal static string RevocationStatusUnknown_Hint => ResourceManager.GetString("RevocationStatusUnknown_Hint", Culture);

		internal static string SaveAsCompiledLibraryCommandDescription => ResourceManager.GetString("SaveAsCompiledLibraryCommandDescription", Culture);

		internal static string SaveAsCompiledLibraryCommandName => ResourceManager.GetString("SaveAsCompiledLibraryCommandName", Culture);

		internal static string SearchCue => ResourceManager.GetString("SearchCue", Culture);

		internal static string SelectingLibrariesProgress => ResourceManager.GetString("SelectingLibrariesProgress", Culture);

		internal static string SetAllToNewest => ResourceManager.GetString("SetAllToNewest", Culture);

		/// <summary>
		/// Text of the button that copies the edit box into the selected placeholder row.
		/// </summary>
		internal static string SetValue => ResourceManager.GetString("SetValue", Culture);

		internal static string ShowOccurrences => ResourceManager.GetString("ShowOccurrences", Culture);

		internal static string SignedLibrary => ResourceManager.GetString("SignedLibrary", Culture);

		internal static string StartDownload => ResourceManager.GetString("StartDownload", Culture);

		internal static string SummaryDialogCaption => ResourceManager.GetString("SummaryDialogCaption", Culture);

		internal static string SystemRepositoryNotRemovable => ResourceManager.GetString("SystemRepositoryNotRemovable", Culture);

		internal static string TabDetails => ResourceManager.GetString("TabDetails", Culture);

		internal static string TabDocumentation => ResourceManager.GetString("TabDocumentation", Culture);

		internal static string TabGraphical => ResourceManager.GetString("TabGraphical", Culture);

		internal static string TabInputsOutputs => ResourceManager.GetString("TabInputsOutputs", Culture);

		/// <summary>
		/// Text of the button that opens the dialog for too-old resolutions.
		/// </summary>
		internal static string TooOldResolutions => ResourceManager.GetString("TooOldResolutions", Culture);

		internal static string UndoAddLibrary => ResourceManager.GetString("UndoAddLibrary", Culture);

		internal static string UndoChangeParameters => ResourceManager.GetString("UndoChangeParameters", Culture);

		internal static string UndoChangePlaceholders => ResourceManager.GetString("UndoChangePlaceholders", Culture);

		internal static string UndoChangeProperties => ResourceManager.GetString("UndoChangeProperties", Culture);

		internal static string UndoDeleteLibrary => ResourceManager.GetString("UndoDeleteLibrary", Culture);

		internal static string Uninstall => ResourceManager.GetString("Uninstall", Culture);

		internal static string UntrustedSelfSignedCertificate_Hint => ResourceManager.GetString("UntrustedSelfSignedCertificate_Hint", Culture);

		/// <summary>
		/// Text of the button whose enabled state the controller sets through SetEnabled for the
		/// Update position.
		/// </summary>
		internal static string UpdatePlaceholders => ResourceManager.GetString("UpdatePlaceholders", Culture);

		/// <summary>
		/// The cast expects a Bitmap resource; any other resource type would throw
		/// InvalidCastException, and a missing key gives null.
		/// </summary>
		internal static System.Drawing.Bitmap AddLibrary => (System.Drawing.Bitmap)ResourceManager.GetObject("AddLibrary", Culture);

		internal static System.Drawing.Bitmap Delete => (System.Drawing.Bitmap)ResourceManager.GetObject("Delete", Culture);

		internal static System.Drawing.Bitmap Details => (System.Drawing.Bitmap)ResourceManager.GetObject("Details", Culture);

		internal static System.Drawing.Bitmap Download => (System.Drawing.Bitmap)ResourceManager.GetObject("Download", Culture);

		internal static System.Drawing.Bitmap LibManEditorSmall => (System.Drawing.Bitmap)ResourceManager.GetObject("LibManEditorSmall", Culture);

		internal static System.Drawing.Bitmap Placeholders => (System.Drawing.Bitmap)ResourceManager.GetObject("Placeholders", Culture);

		/// <summary>
		/// Like the other images, it is fetched from the resources again on every access rather
		/// than held in a field.
		/// </summary>
		internal static System.Drawing.Bitmap Properties => (System.Drawing.Bitmap)ResourceManager.GetObject("Properties", Culture);
	}
}
