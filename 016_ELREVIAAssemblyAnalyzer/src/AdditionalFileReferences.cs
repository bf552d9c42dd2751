using System.Collections.Generic;

namespace ELREVIA.AssemblyAnalyzer
{
	/// <summary>
	/// The additional file references of an assembly; Entries stays null while there are none.
	/// </summary>
	public class AdditionalFileReferences
	{
		private List<AdditionalFileReferenceEntry> _entries;

		public IEnumerable<AdditionalFileReferenceEntry> Entries => _entries;

		public void Add(string[] fileReferences, bool optional, bool usePatternMatching)
		{
			if (_entries == null)
				_entries = new List<AdditionalFileReferenceEntry>();
			_entries.Add(new AdditionalFileReferenceEntry(fileReferences, optional, usePatternMatching));
		}
	}
}
