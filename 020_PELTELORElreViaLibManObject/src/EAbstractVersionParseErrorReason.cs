namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// Result of <see cref="AbstractVersion.TryParse"/>.
	/// </summary>
	public enum EAbstractVersionParseErrorReason
	{
		NoError,
		Empty,
		InvalidFormat
	}
}
