/*
 * Kinds of LogEntry; LogEntryList can suppress ReferenceCheckProblem entries.
 */
namespace ELREVIA.AssemblyAnalyzer
{
	public enum LogEntryType
	{
		Error,
		Warning,
		ReferenceCheckProblem
	}
}
