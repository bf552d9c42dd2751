/*
 * One analysis message, whose kind and text are fixed at construction.
 */
namespace ELREVIA.AssemblyAnalyzer
{
	public class LogEntry
	{
		public LogEntry(LogEntryType type, string text)
		{
			Type = type;
			Text = text;
		}

		public LogEntryType Type { get; }

		public string Text { get; }
	}
}
