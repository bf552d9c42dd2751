namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// Result of the consistency check of a library repository.
	/// </summary>
	public enum EConsistencyResult
	{
		Consistent,
		Inconsistent,
		Fixed,
		StopChecking
	}
}
