namespace PELTELOR.ElreVia.LibManObject
{
	using System;

	/// <summary>
	/// An exact library version; parts that were not given are -1.
	/// </summary>
	public sealed class ExactVersion : AbstractVersion, IEquatable<ExactVersion>
	{
		public ExactVersion(int nMajor, int nMinor, int nBuild, int nRevision)
		{
			Major = nMajor;
			Minor = nMinor;
			Build = nBuild;
			Revision = nRevision;
		}

		public ExactVersion(Version version)
			: this(version.Major, version.Minor, version.Build, version.Revision)
		{
		}

		public int Major { get; }

		public int Minor { get; }

		public int Build { get; }

		public int Revision { get; }

		public override bool IsNewest => false;

		/// <summary>
		/// The version as <see cref="Version"/>; parts that were not given count as 0.
		/// </summary>
		public Version ToVersion()
		{
			return new Version(Math.Max(Major, 0), Math.Max(Minor, 0), Math.Max(Build, 0), Math.Max(Revision, 0));
		}

		public override string ToString()
		{
			string st = Major + "." + Minor;
			if (Build >= 0)
			{
				st += "." + Build;
				if (Revision >= 0)
					st += "." + Revision;
			}
			return st;
		}

		public bool Equals(ExactVersion other)
		{
			return other != null && ToVersion() == other.ToVersion();
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ExactVersion);
		}

		public override int GetHashCode()
		{
			return ToVersion().GetHashCode();
		}
	}
}
