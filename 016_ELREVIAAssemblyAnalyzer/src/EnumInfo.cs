/*
 * Records an enum type's members as name/value text pairs. The pairs keep the order they were
 * added in, and duplicate names are not filtered out.
 */
using System.Collections.Generic;

namespace ELREVIA.AssemblyAnalyzer
{
	public class EnumInfo : TypeInfo
	{
		private readonly List<KeyValuePair<string, string>> _values = new List<KeyValuePair<string, string>>();

		public EnumInfo(string fullName, AssemblyInfo assemblyInfo) : base(fullName, assemblyInfo)
		{
		}

		public override FoundType Type => FoundType.Enum;

		/// <summary>Released members: name and constant value as text.</summary>
		public IEnumerable<KeyValuePair<string, string>> Values => _values;

		public void AddValue(string name, string value)
		{
			_values.Add(new KeyValuePair<string, string>(name, value));
		}
	}
}
