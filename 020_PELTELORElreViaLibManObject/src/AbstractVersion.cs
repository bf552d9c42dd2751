namespace PELTELOR.ElreVia.LibManObject
{
	using System.Globalization;

	/// <summary>
	/// Base of the library versions of a display name.
	/// </summary>
	public abstract class AbstractVersion : ILibraryVersion
	{
		public abstract bool IsNewest { get; }

		/// <summary>
		/// Parses the version part of a display name: "*" gives a <see cref="NewestVersion"/>, "1.2.3.4"
		/// (two to four parts) an <see cref="ExactVersion"/>.
		/// </summary>
		public static EAbstractVersionParseErrorReason TryParse(string stVersion, out ILibraryVersion version)
		{
			version = null;
			if (stVersion == null || stVersion.Trim().Length == 0)
				return EAbstractVersionParseErrorReason.Empty;
			string st = stVersion.Trim();
			if (st == "*")
			{
				version = NewestVersion.Instance;
				return EAbstractVersionParseErrorReason.NoError;
			}
			string[] parts = st.Split('.');
			if (parts.Length < 2 || parts.Length > 4)
				return EAbstractVersionParseErrorReason.InvalidFormat;
			int[] numbers = { -1, -1, -1, -1 };
			for (int i = 0; i < parts.Length; i++)
			{
				if (!int.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out numbers[i]))
					return EAbstractVersionParseErrorReason.InvalidFormat;
			}
			version = new ExactVersion(numbers[0], numbers[1], numbers[2], numbers[3]);
			return EAbstractVersionParseErrorReason.NoError;
		}
	}
}
