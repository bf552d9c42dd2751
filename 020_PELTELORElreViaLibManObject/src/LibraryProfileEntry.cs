/*
 * Read-only profile entry that maps a placeholder name to a resolution string for one compiler
 * version range and an optional group.
 */
using System;

namespace PELTELOR.ElreVia.LibManObject
{
	class LibraryProfileEntry : ILibraryProfileEntry2
	{
		private readonly CompilerVersionRange _compilerVersionRange;
		
		internal LibraryProfileEntry(string stPlaceholderName, string stResolution, CompilerVersionRange compilerVersionRange, string stGroupName)
		{
			this.PlaceholderName = stPlaceholderName;
			this.Resolution = stResolution;
			this._compilerVersionRange = compilerVersionRange;
			this.GroupName = stGroupName;
		}
		
		public string PlaceholderName { get; private set; }

        /// <summary>
        /// Null when no range was given; otherwise the range's lower bound.
        /// </summary>
        public System.Version CompilerVersion => _compilerVersionRange?.FromVersion;

        public string Resolution { get; private set; }
		
		public string GroupName { get; private set; }

        public ICompilerVersionRange CompilerVersionRange => _compilerVersionRange;
    }
}
