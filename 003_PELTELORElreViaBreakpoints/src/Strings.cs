/*
 * Gives each localized text of the breakpoint commands and views as a static property named after
 * its resource key. The text is read from one shared ResourceManager, created on first use. Every
 * read looks the key up again under Culture, so a change of Culture affects all later reads.
 */
using System.Globalization;
using System.Resources;

namespace PELTELOR.ElreVia.Breakpoints
{
	/// <summary>
	/// The localized strings (Strings.resx) of the breakpoints part.
	/// </summary>
	internal class Strings
	{
		/// <summary>
		/// Stays null until ResourceManager is first read.
		/// </summary>
		private static ResourceManager s_resourceManager;

		/// <summary>
		/// The base name must match the embedded resource name in this assembly, or GetString
		/// throws MissingManifestResourceException. Culture-specific texts are found by the
		/// ResourceManager's usual fallback to parent cultures.
		/// </summary>
		internal static ResourceManager ResourceManager
			=> s_resourceManager ?? (s_resourceManager = new ResourceManager("PELTELOR.ElreVia.Breakpoints.Strings", typeof(Strings).Assembly));

		/// <summary>
		/// While this is null, GetString uses the current UI culture of the calling thread.
		/// </summary>
		internal static CultureInfo Culture { get; set; }

		internal static string Always => ResourceManager.GetString("Always", Culture);

		internal static string Any => ResourceManager.GetString("Any", Culture);

		internal static string BPCond_VarUnknown => ResourceManager.GetString("BPCond_VarUnknown", Culture);

		internal static string BreakpointCommandCategoryText => ResourceManager.GetString("BreakpointCommandCategoryText", Culture);

		internal static string BreakpointCommandCategoryDescription => ResourceManager.GetString("BreakpointCommandCategoryDescription", Culture);

		internal static string BreakpointViewCaption => ResourceManager.GetString("BreakpointViewCaption", Culture);

		internal static string BreakpointViewDescription => ResourceManager.GetString("BreakpointViewDescription", Culture);

		internal static string BreakpointViewFactoryDescription => ResourceManager.GetString("BreakpointViewFactoryDescription", Culture);

		internal static string CallstackViewCaption => ResourceManager.GetString("CallstackViewCaption", Culture);

		internal static string CallstackViewDescription => ResourceManager.GetString("CallstackViewDescription", Culture);

		internal static string CallstackViewFactoryDescription => ResourceManager.GetString("CallstackViewFactoryDescription", Culture);

		internal static string Condition => ResourceManager.GetString("Condition", Culture);

		internal static string ConditionNotBoolean => ResourceManager.GetString("ConditionNotBoolean", Culture);

		internal static string CurrentHitCount => ResourceManager.GetString("CurrentHitCount", Culture);

		internal static string ExecutionpointNotReached => ResourceManager.GetString("ExecutionpointNotReached", Culture);

		internal static string GoToSourceCodeCommandName => ResourceManager.GetString("GoToSourceCodeCommandName", Culture);

		/// <summary>
		/// This is a string property, while the HitCountCondition that BreakpointHelper switches on
		/// is the enumeration.
		/// </summary>
		internal static string HitCountCondition => ResourceManager.GetString("HitCountCondition", Culture);

		/// <summary>
		/// InstancePath, Location and POU are the column headers of CallstackModel, which shows
		/// them in the order POU, Location, InstancePath.
		/// </summary>
		internal static string InstancePath => ResourceManager.GetString("InstancePath", Culture);

		internal static string LastValueUpdate => ResourceManager.GetString("LastValueUpdate", Culture);

		internal static string Location => ResourceManager.GetString("Location", Culture);

		internal static string NoSourceCodeAvailable => ResourceManager.GetString("NoSourceCodeAvailable", Culture);

		internal static string None => ResourceManager.GetString("None", Culture);

		internal static string POU => ResourceManager.GetString("POU", Culture);

		internal static string SwitchOffFlowControlPrompt => ResourceManager.GetString("SwitchOffFlowControlPrompt", Culture);

		internal static string Tasks => ResourceManager.GetString("Tasks", Culture);

		internal static string ViewCallstackInstPathProcessing => ResourceManager.GetString("ViewCallstackInstPathProcessing", Culture);

		internal static string WhenVariableChanges => ResourceManager.GetString("WhenVariableChanges", Culture);

		/// <summary>
		/// BreakpointHelper returns this text unformatted when the breakpoint is not a BP or its
		/// condition is none of the three below.
		/// </summary>
		internal static string HitCountAlways => ResourceManager.GetString("HitCountAlways", Culture);

		/// <summary>
		/// This and the next two are format strings. BreakpointHelper passes a single argument, the
		/// breakpoint's HitCount, so they may refer only to {0}; for example, a HitCount of 5 is
		/// filled into {0}, and any higher index makes string.Format throw FormatException.
		/// </summary>
		internal static string HitCountEqual => ResourceManager.GetString("HitCountEqual", Culture);

		internal static string HitCountGreaterOrEqual => ResourceManager.GetString("HitCountGreaterOrEqual", Culture);

		internal static string HitCountMultiple => ResourceManager.GetString("HitCountMultiple", Culture);

		/// <summary>
		/// This is formatted with two arguments, {0} the location text and {1} the hit count text,
		/// and gives the breakpoint's tool tip.
		/// </summary>
		internal static string BreakpointInformation => ResourceManager.GetString("BreakpointInformation", Culture);

		internal static string DataBreakpointTooLarge => ResourceManager.GetString("DataBreakpointTooLarge", Culture);

		internal static string TooManyDataBreakpoints => ResourceManager.GetString("TooManyDataBreakpoints", Culture);

		/// <summary>
		/// This is the message of the InvalidOperationException that BreakpointToggler throws when
		/// no breakpoint can be set at the cursor.
		/// </summary>
		internal static string NoBreakpointAtCursor => ResourceManager.GetString("NoBreakpointAtCursor", Culture);

		internal static string NoApplicationLoggedIn => ResourceManager.GetString("NoApplicationLoggedIn", Culture);

		/// <summary>
		/// From here on, the commands' names and descriptions come in pairs. Each text is read
		/// separately, so a key missing from one culture falls back on its own.
		/// </summary>
		internal static string DisableBreakpointCommandName => ResourceManager.GetString("DisableBreakpointCommandName", Culture);

		internal static string DisableBreakpointCommandDescription => ResourceManager.GetString("DisableBreakpointCommandDescription", Culture);

		internal static string EditBreakpointCommandName => ResourceManager.GetString("EditBreakpointCommandName", Culture);

		internal static string EditBreakpointCommandDescription => ResourceManager.GetString("EditBreakpointCommandDescription", Culture);

		internal static string EnableBreakpointCommandName => ResourceManager.GetString("EnableBreakpointCommandName", Culture);

		internal static string EnableBreakpointCommandDescription => ResourceManager.GetString("EnableBreakpointCommandDescription", Culture);

		internal static string NewBreakpointCommandName => ResourceManager.GetString("NewBreakpointCommandName", Culture);

		internal static string NewBreakpointCommandDescription => ResourceManager.GetString("NewBreakpointCommandDescription", Culture);

		internal static string NewDataBreakpointCommandName => ResourceManager.GetString("NewDataBreakpointCommandName", Culture);

		internal static string NewDataBreakpointCommandDescription => ResourceManager.GetString("NewDataBreakpointCommandDescription", Culture);

		internal static string RunToCursorCommandName => ResourceManager.GetString("RunToCursorCommandName", Culture);

		internal static string RunToCursorCommandDescription => ResourceManager.GetString("RunToCursorCommandDescription", Culture);

		internal static string SetNextStatementCommandName => ResourceManager.GetString("SetNextStatementCommandName", Culture);

		internal static string SetNextStatementCommandDescription => ResourceManager.GetString("SetNextStatementCommandDescription", Culture);

		internal static string ShowCurrentStatementCommandName => ResourceManager.GetString("ShowCurrentStatementCommandName", Culture);

		internal static string ShowCurrentStatementCommandDescription => ResourceManager.GetString("ShowCurrentStatementCommandDescription", Culture);

		internal static string StepIntoCommandName => ResourceManager.GetString("StepIntoCommandName", Culture);

		internal static string StepIntoCommandDescription => ResourceManager.GetString("StepIntoCommandDescription", Culture);

		internal static string StepOutCommandName => ResourceManager.GetString("StepOutCommandName", Culture);

		internal static string StepOutCommandDescription => ResourceManager.GetString("StepOutCommandDescription", Culture);

		internal static string StepOverCommandName => ResourceManager.GetString("StepOverCommandName", Culture);

		internal static string StepOverCommandDescription => ResourceManager.GetString("StepOverCommandDescription", Culture);

		internal static string ToggleBreakpointCommandName => ResourceManager.GetString("ToggleBreakpointCommandName", Culture);

		internal static string ToggleBreakpointCommandDescription => ResourceManager.GetString("ToggleBreakpointCommandDescription", Culture);

		internal static string ViewBreakpointsCommandName => ResourceManager.GetString("ViewBreakpointsCommandName", Culture);

		internal static string ViewBreakpointsCommandDescription => ResourceManager.GetString("ViewBreakpointsCommandDescription", Culture);

		/// <summary>
		/// Like every property here, this returns null rather than throwing when the resources load
		/// but the key is missing in every culture.
		/// </summary>
		internal static string ViewCallstackCommandName => ResourceManager.GetString("ViewCallstackCommandName", Culture);

		internal static string ViewCallstackCommandDescription => ResourceManager.GetString("ViewCallstackCommandDescription", Culture);
	}
}
