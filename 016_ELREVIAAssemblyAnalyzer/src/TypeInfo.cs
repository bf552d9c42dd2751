using System;
using System.Collections.Generic;

namespace ELREVIA.AssemblyAnalyzer
{
	/// <summary>
	/// What the analyzer collected about one type. Declared in this namespace so that it wins
	/// over System.Reflection.TypeInfo inside the analyzer.
	/// </summary>
	public abstract class TypeInfo
	{
		protected TypeInfo(string fullName, AssemblyInfo assemblyInfo)
		{
			FullName = fullName;
			AssemblyInfo = assemblyInfo;
		}

		public string FullName { get; }

		public AssemblyInfo AssemblyInfo { get; }

		public abstract FoundType Type { get; }

		public Guid TypeGuid { get; set; }

		public bool Released { get; set; }

		public string APTypeForwardFrom { get; set; }

		/// <summary>Implemented interfaces, with their assembly scope where known.</summary>
		public List<string> InterfaceRefNames { get; set; } = new List<string>();

		/// <summary>Base type chain, with their assembly scope where known.</summary>
		public List<string> BaseTypeRefNames { get; set; } = new List<string>();
	}
}
