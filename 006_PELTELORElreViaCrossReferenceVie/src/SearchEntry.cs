using System;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.CrossReferenceView
{
	/// <summary>
	/// One symbol to search: a name, qualified by its POU or variable list when given, in one
	/// precompile context. Entries with the same context and name (ignoring case) are equal.
	/// </summary>
	internal sealed class SearchEntry : IEquatable<SearchEntry>
	{
		public SearchEntry(IPreCompileContext context, string stQualifiedName)
		{
			Context = context;
			QualifiedName = stQualifiedName;
		}

		public IPreCompileContext Context { get; }

		/// <summary>
		/// "POU.name" or "name".
		/// </summary>
		public string QualifiedName { get; }

		public string Name
		{
			get
			{
				int nDot = QualifiedName.LastIndexOf('.');
				return nDot < 0 ? QualifiedName : QualifiedName.Substring(nDot + 1);
			}
		}

		public string Scope
		{
			get
			{
				int nDot = QualifiedName.LastIndexOf('.');
				return nDot < 0 ? null : QualifiedName.Substring(0, nDot);
			}
		}

		public bool Equals(SearchEntry other)
		{
			return other != null && ReferenceEquals(Context, other.Context)
				&& string.Equals(QualifiedName, other.QualifiedName, StringComparison.OrdinalIgnoreCase);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as SearchEntry);
		}

		public override int GetHashCode()
		{
			return (Context?.GetHashCode() ?? 0) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(QualifiedName);
		}

		public override string ToString()
		{
			return QualifiedName;
		}
	}
}
