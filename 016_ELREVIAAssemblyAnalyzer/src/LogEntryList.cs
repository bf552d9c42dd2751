/*
 * Collects analysis messages in the order they are added. When the list is built with reference
 * checks disabled, reference-check problems are discarded, while errors and warnings are always
 * kept.
 */
using System.Collections;
using System.Collections.Generic;

namespace ELREVIA.AssemblyAnalyzer
{
	/// <summary>
	/// Messages of one analysis run. With reference checks disabled, reference-rule problems are
	/// not recorded.
	/// </summary>
	public class LogEntryList : IEnumerable<LogEntry>
	{
		private readonly List<LogEntry> _entries = new List<LogEntry>();
		private readonly bool _disableReferenceChecks;

		public LogEntryList(bool disableReferenceChecks)
		{
			_disableReferenceChecks = disableReferenceChecks;
		}

		public void AddError(string text) => _entries.Add(new LogEntry(LogEntryType.Error, text));

		public void AddWarning(string text) => _entries.Add(new LogEntry(LogEntryType.Warning, text));

		public void AddReferenceCheckProblem(string text)
		{
			// The flag is set once in the constructor, so it applies to every call on this list.
			if (!_disableReferenceChecks)
				_entries.Add(new LogEntry(LogEntryType.ReferenceCheckProblem, text));
		}

		/// <summary>
		/// Enumeration yields the entries in the order they were added.
		/// </summary>
		public IEnumerator<LogEntry> GetEnumerator() => _entries.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
