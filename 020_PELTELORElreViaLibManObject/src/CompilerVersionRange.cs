/*
 * Holds a range of compiler versions where a missing upper bound means open upwards. That open
 * bound reads back as MAX_VERSION, and the range can be parsed from text and written back out with
 * ToString.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System;

	/// <summary>
	/// A range of compiler versions, written "FROM" (open upwards) or "FROM-TO"; an empty text is the
	/// whole range.
	/// </summary>
	public sealed class CompilerVersionRange : ICompilerVersionRange, IEquatable<CompilerVersionRange>
	{
		public static readonly Version MIN_VERSION = new Version(0, 0, 0, 0);

		public static readonly Version MAX_VERSION = new Version(int.MaxValue, int.MaxValue, int.MaxValue, int.MaxValue);

		/// <summary>
		/// Null means open upwards; it is kept apart from MAX_VERSION so that ToString writes only
		/// "FROM".
		/// </summary>
		private readonly Version _toVersion;

		public CompilerVersionRange(Version fromVersion, Version toVersion)
		{
			FromVersion = fromVersion ?? MIN_VERSION;
			_toVersion = toVersion;
		}

		/// <summary>
		/// Parses a range; throws a <see cref="FormatException"/> or <see cref="ArgumentException"/> on a
		/// wrong text.
		/// </summary>
		public CompilerVersionRange(string stRange)
		{
			if (string.IsNullOrWhiteSpace(stRange))
			{
				FromVersion = MIN_VERSION;
				return;
			}
			// "1.0-2.0" gives two parts, and "1.0-2.0-3.0" gives three, which is refused;
			// Version.Parse itself throws on a single number such as "5".
			string[] parts = stRange.Split('-');
			if (parts.Length > 2)
				throw new FormatException("Invalid compiler version range: " + stRange);
			FromVersion = Version.Parse(parts[0].Trim());
			if (parts.Length == 2)
			{
				_toVersion = Version.Parse(parts[1].Trim());
				if (_toVersion < FromVersion)
					throw new ArgumentException("Invalid compiler version range: " + stRange);
			}
		}

		public Version FromVersion { get; }

		public Version ToVersion => _toVersion ?? MAX_VERSION;

		public override string ToString()
		{
			if (_toVersion == null)
				return FromVersion == MIN_VERSION ? string.Empty : FromVersion.ToString();
			return FromVersion + "-" + _toVersion;
		}

		public bool Equals(CompilerVersionRange other)
		{
			// Compares ToVersion rather than _toVersion, so (1.0, null) equals (1.0, MAX_VERSION)
			// although their ToString texts differ.
			return other != null && FromVersion == other.FromVersion && ToVersion == other.ToVersion;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as CompilerVersionRange);
		}

		public override int GetHashCode()
		{
			return FromVersion.GetHashCode() * 31 + ToVersion.GetHashCode();
		}
	}
}
